CREATE TABLE Configuration (ID integer PRIMARY KEY AUTOINCREMENT, PathC text, UserC text, UploadDateC text, ScheduleConfig text, Plan text, TypeOfSync integer, IdElement integer, Password text);
CREATE TABLE FilesIni (ID integer PRIMARY KEY AUTOINCREMENT, FileName text, SizeF real, PathF text, Owner text, Extension text, StateF integer, LastSync text, InitialDate text, idConfiguration integer, FullPath text, lastModified text, AmazonFileName text);
CREATE TABLE QueueStatus (ID integer PRIMARY KEY, Status integer, Message text);
INSERT INTO QueueStatus (ID, Status, Message) VALUES (1, 1, 'Service not working');
CREATE TABLE accountsTokens (ID integer PRIMARY KEY AUTOINCREMENT, idConfig integer, Token text, cloud text);
CREATE TABLE Schedule (ID integer PRIMARY KEY AUTOINCREMENT, Day text, Hour text, idConfig integer);
