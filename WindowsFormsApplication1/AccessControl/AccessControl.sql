-- The access-control database (AccessControl.mdb) in its plainest working form: one site, one
-- controller with two doors and a fire-exit input, the two cameras of the recorder at 127.0.0.1
-- (through the Ocularis base stand-in at 127.0.0.1:18000 for the provider Stub),
-- one operator, some door events and two active alarms. An INT id left empty on insert is numbered
-- like Jet's AutoNumber by the trigger beside its table.
CREATE TABLE USERS (ID INT PRIMARY KEY, Name TEXT, Password TEXT, Mode INT);
CREATE TABLE USERSOC (USER_ID INT, SOC_ID INT, mode SMALLINT);
CREATE TABLE Controller (ID INT PRIMARY KEY, Name TEXT, Active TINYINT);
CREATE TABLE [Input] (ID INT PRIMARY KEY, Name TEXT, Num INT, Controller INT, CameraID INT);
CREATE TABLE [Output] (ID INT PRIMARY KEY, Name TEXT, Num INT, Controller INT);
CREATE TABLE Reader (ID INT PRIMARY KEY, Name TEXT, Controller INT, Adr_Relay1 INT, DOOR_Contact INT, IsSlave TINYINT, CameraID INT);
CREATE TABLE IGRP (ID INT PRIMARY KEY, Name TEXT);
CREATE TABLE Join_Input (IGRP INT, ID_Input INT);
CREATE TABLE Camera (ID INT PRIMARY KEY, UniqueID TEXT);
CREATE TABLE matrix (param1 TEXT, param2 TEXT, param3 TEXT, param4 TEXT, param5 TEXT, [domain] TEXT, name TEXT, soc INT, active TINYINT);
CREATE TABLE LogicalView (id INT PRIMARY KEY, pid INT, name TEXT, EntityType SMALLINT, EntityID TEXT, Description TEXT, SOC INT);
CREATE TRIGGER LogicalViewID AFTER INSERT ON LogicalView WHEN new.id IS NULL BEGIN UPDATE LogicalView SET id = (SELECT IFNULL(MAX(id), 0) + 1 FROM LogicalView) WHERE rowid = new.rowid; END;
CREATE TABLE CRDHLD (ID INT PRIMARY KEY, Type INT, Last_Name TEXT, First_Name TEXT, Photo TEXT);
CREATE TABLE Log_Events (ID INT PRIMARY KEY, Caption TEXT, Lang TEXT);
CREATE TABLE LOG (ID INT PRIMARY KEY, Date DATETIME, Trn_Type TINYINT, Reader INT, Controller INT, Cardholder INT, CameraID INT, Soc2 INT, From_Name TEXT, [Input] TEXT, Acknowledged TINYINT, Confirmed TINYINT);
CREATE TABLE ActiveAlarm (ID INT PRIMARY KEY, Date DATETIME, Caption TEXT, [from] TEXT, InputID INT, CameraID INT, soc INT, Acknowledged TINYINT);
CREATE TRIGGER ActiveAlarmID AFTER INSERT ON ActiveAlarm WHEN new.ID IS NULL BEGIN UPDATE ActiveAlarm SET ID = (SELECT IFNULL(MAX(ID), 0) + 1 FROM ActiveAlarm) WHERE rowid = new.rowid; END;
CREATE TABLE VideoCommands (ID INT PRIMARY KEY, Command TEXT, commandType INT, objectID TEXT, Expires DATETIME, Target TEXT, source TEXT);
CREATE TRIGGER VideoCommandsID AFTER INSERT ON VideoCommands WHEN new.ID IS NULL BEGIN UPDATE VideoCommands SET ID = (SELECT IFNULL(MAX(ID), 0) + 1 FROM VideoCommands) WHERE rowid = new.rowid; END;
CREATE VIEW rptActiveAlarm AS SELECT ActiveAlarm.Date AS EventDate, ActiveAlarm.Caption AS EventCaption, ActiveAlarm.[from] AS [from], ActiveAlarm.Acknowledged AS Acknowledged, [Input].Name AS input_name, ActiveAlarm.CameraID AS CameraID, ActiveAlarm.soc AS mSoc, ActiveAlarm.ID AS ID, ActiveAlarm.InputID AS InputID FROM ActiveAlarm LEFT JOIN [Input] ON ActiveAlarm.InputID = [Input].ID;
CREATE VIEW rptdoorpass4V AS SELECT LOG.ID AS LogId, Log_Events.Caption AS EventCaption, LOG.From_Name AS [from], CRDHLD.Last_Name AS last_name, CRDHLD.First_Name AS first_name, LOG.Date AS EventDate, CRDHLD.Photo AS myphoto, LOG.CameraID AS CameraID, LOG.Trn_Type AS Trn_type, LOG.Cardholder AS isID, LOG.Reader AS Reader_ID, LOG.Soc2 AS msoc2 FROM (LOG INNER JOIN Log_Events ON LOG.Trn_Type = Log_Events.ID) LEFT JOIN CRDHLD ON LOG.Cardholder = CRDHLD.ID;

INSERT INTO USERS VALUES (1, 'operator', 'secret', 1);
INSERT INTO USERSOC VALUES (1, 1, 1);
INSERT INTO Controller VALUES (1, 'Controller 1', 1);
INSERT INTO [Input] VALUES (1, 'Main door contact', 1, 1, 0), (2, 'Gate contact', 2, 1, 0), (3, 'Fire exit', 3, 1, 0);
INSERT INTO [Output] VALUES (1, 'Main door relay', 1, 1), (2, 'Gate relay', 2, 1);
INSERT INTO Reader VALUES (1, 'Main door', 1, 1, 1, 0, 0), (2, 'Parking gate', 1, 2, 2, 0, 0);
INSERT INTO IGRP VALUES (1, 'Fire exits');
INSERT INTO Join_Input VALUES (1, 3);
INSERT INTO Camera VALUES (1, '7f6c1d10-0000-4000-8000-000000000001'), (2, '7f6c1d10-0000-4000-8000-000000000002');
INSERT INTO matrix VALUES ('Milestone', '127.0.0.1', 'admin', 'admin', '', '', 'NVR1', 1, 1),
  ('Stub', '127.0.0.1:18000', 'admin', 'admin', '', '', 'NVR2', 1, 1);
INSERT INTO LogicalView VALUES (1, 0, 'Site', 0, '', '', NULL), (2, 1, 'Building A', 1, '', '', 1),
  (3, 2, 'Main door', 2, '1', '', 1), (4, 3, 'Entrance', 3, '7f6c1d10-0000-4000-8000-000000000001', '', 1),
  (5, 2, 'Fire exit', 4, '3', '', 1), (6, 1, 'Parking gate', 2, '2', '', 1),
  (7, 6, 'Parking', 3, '7f6c1d10-0000-4000-8000-000000000002', '', 1);
INSERT INTO CRDHLD VALUES (1, 1, 'Smith', 'Anna', ''), (2, 1, 'Brown', 'Tom', '');
INSERT INTO Log_Events VALUES (1, 'Access granted', 'English'), (2, 'Access denied', 'English');
INSERT INTO LOG VALUES (1, '2024-05-02 08:01:00', 1, 1, 1, 1, 1, 1, 'Main door', '', 0, 0),
  (2, '2024-05-02 08:03:00', 2, 2, 1, 2, 2, 1, 'Parking gate', '', 0, 0),
  (3, '2024-05-02 08:05:00', 1, 1, 1, 2, 1, 1, 'Main door', '', 0, 0);
INSERT INTO ActiveAlarm VALUES (1, '2024-05-02 09:00:00', 'Door forced', 'Main door', 1, 1, 1, 0),
  (2, '2024-05-02 09:10:00', 'Fire exit open', 'Fire exit', 3, 0, 1, 0);
