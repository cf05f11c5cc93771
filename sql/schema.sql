CREATE TABLE [dbo].[MeterFieldData] (
    [json_record] NVARCHAR(MAX) NULL
);
