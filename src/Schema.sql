-- The tables and the procedure that the library's SQL names. A client runs it batch by batch,
-- split on the GO lines.
CREATE TABLE Misadex_CacheControl (TableID int PRIMARY KEY, State bigint);
CREATE TABLE Misadex_ErrorLog (ErrorTxt varchar(1024), ErrorDate datetime);
GO
CREATE PROCEDURE LogError @ErrorTxt varchar(1024) AS
INSERT INTO Misadex_ErrorLog (ErrorTxt, ErrorDate) VALUES (@ErrorTxt, GETDATE());
