-- Stand-in for the IDC (Cabernet/CNX track) SQL Server database "ConnStr": the tables and columns the
-- RALMETECDal/IDCBLL SQL reads, as plain SQLite DDL. Declared types pick the TDS column types (TdsServer.Kind):
-- INT -> int, BIGINT -> long, BIT -> bool, DATETIME -> DateTime, VARBINARY -> byte[], NVARCHAR -> string.
-- BIGINT identity columns are filled by the triggers at the end when inserted as NULL.
CREATE TABLE SampleHistory (SampleNo BIGINT PRIMARY KEY, SampleID NVARCHAR(50));
CREATE TABLE SampleHistoryEvent (HistoryEventID INTEGER PRIMARY KEY, SampleNo BIGINT, ProcessDate DATETIME NOT NULL);
CREATE TABLE SampleHistoryEventDetails (HistoryEventID INT, SHEventResourceID INT, Parameters NVARCHAR(4000));
CREATE TABLE SampleHistoryEventResource (SHEventResourceID INT, LanguageID INT, Description NVARCHAR(400));
CREATE TABLE SampleLocator (ID BIGINT PRIMARY KEY, SampleID NVARCHAR(50), CurrentInstrument INT, CurrentUnit INT,
  DestinationInstrument INT, DestinationUnit INT, [When] DATETIME, Pending INT, Status INT, StorageRackID INT,
  RackID NVARCHAR(50), RackGroupID NVARCHAR(50), Position INT);
CREATE TABLE LbSample (ID BIGINT PRIMARY KEY, SampleID NVARCHAR(50), DateTimeLastProcessed DATETIME, IsAliquot BIT,
  ParentSID NVARCHAR(50), NumberOfAliquots INT, IsStat BIT, IsUnProcessedDownLoadedSample BIT,
  IsAnySampleFamilyMemberOnSystem BIT, IsInStockyard BIT, IsRackMapped BIT, BlobData VARBINARY, StorageTime DATETIME);
CREATE TABLE Alert (ID INTEGER PRIMARY KEY, SampleID NVARCHAR(50), Description NVARCHAR(1000), AlertDate DATETIME);
CREATE TABLE ChemCode (Code NVARCHAR(50), Acronym NVARCHAR(50));
CREATE TABLE BarcodeErrorLog (SampleID NVARCHAR(50), ErrorCount INT NOT NULL DEFAULT 0);
-- "samples" is read through RmsSqlHelper (HhSBMDal); one server instance serves both connection strings.
CREATE TABLE samples (id INTEGER PRIMARY KEY, barcode NVARCHAR(50), from_lo NVARCHAR(50), to_lo NVARCHAR(50),
  track_to_lo NVARCHAR(50), receive_dt DATETIME);
-- read by the configuration SQL Query_Instrument_Status (@Unit); every status column is a non-null int.
CREATE TABLE InstrumentStatus (Unit INT, TimeStatusReached DATETIME, Auto INT NOT NULL DEFAULT 0,
  CannotRunTestsDisable INT NOT NULL DEFAULT 0, Disable INT NOT NULL DEFAULT 0, DxCRunModeDisable INT NOT NULL DEFAULT 0,
  Lane INT NOT NULL DEFAULT 0, LaneThru INT NOT NULL DEFAULT 0, LossOfCommsDisable INT NOT NULL DEFAULT 0,
  PausesLoadingDisable INT NOT NULL DEFAULT 0);
CREATE TRIGGER SampleHistory_id AFTER INSERT ON SampleHistory WHEN NEW.SampleNo IS NULL BEGIN
  UPDATE SampleHistory SET SampleNo = (SELECT IFNULL(MAX(SampleNo), 0) + 1 FROM SampleHistory) WHERE rowid = NEW.rowid; END;
CREATE TRIGGER SampleLocator_id AFTER INSERT ON SampleLocator WHEN NEW.ID IS NULL BEGIN
  UPDATE SampleLocator SET ID = (SELECT IFNULL(MAX(ID), 0) + 1 FROM SampleLocator) WHERE rowid = NEW.rowid; END;
CREATE TRIGGER LbSample_id AFTER INSERT ON LbSample WHEN NEW.ID IS NULL BEGIN
  UPDATE LbSample SET ID = (SELECT IFNULL(MAX(ID), 0) + 1 FROM LbSample) WHERE rowid = NEW.rowid; END;
