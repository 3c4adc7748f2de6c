-- Stand-in for the RMS/Remisol SQL Server database "RMConnStr", schema beckman: the tables and columns that
-- RMSModel, TestProgBll, DelUpdateRemisolMethod and DeleteQcSampleBll (V8/V12) use, as plain SQLite DDL
-- (run with "beckman" attached). Declared types pick the TDS column types as in idc.sql.
CREATE TABLE beckman.Programmation (ProgID INTEGER PRIMARY KEY, Tubid INT, AnalyseurID INT, ProgDateTime DATETIME2,
  HQAnswer INT, lastdatetime DATETIME2, progtype INT, progstatus INT, sampleid NVARCHAR(50), aliquotid NVARCHAR(50),
  SourceModuleId NVARCHAR(50));
CREATE TABLE beckman.TestProg (ProgID INT, TestProgStatus INT, Anaid BIGINT, chiid INT, orderID INT);
CREATE TABLE beckman.ANALYSE (ACHARGER INT, aliquotid NVARCHAR(50), ANAID INT, ANTERIO NVARCHAR(50), BILID NVARCHAR(50),
  CHIID INT, DATEANTERIO NVARCHAR(50), DOSID INT, lastOrderID INT, method INT DEFAULT 0, moduleID INT,
  moduleType NVARCHAR(50), TUBID INT, wosid NVARCHAR(50));
CREATE TABLE beckman.CHIMANA (ANAID INT, CHIANACODE NVARCHAR(50), CHIID INT, CODINGSYSTEM NVARCHAR(50), DEFAUT INT,
  STABILITY NVARCHAR(50));
CREATE TABLE beckman.CHIMIE (CHIAFF1 NVARCHAR(50), CHIAFF2 NVARCHAR(50), CHIANDOR NVARCHAR(50), CHICODE NVARCHAR(12),
  CHICOND1 NVARCHAR(50), CHICOND2 NVARCHAR(50), CHIDELTA INT, CHIFLUID INT, CHIFORMAT INT, CHIFORMULE NVARCHAR(255),
  CHIID INT, CHIINF FLOAT, CHILIBELLE NVARCHAR(100), CHIMODE INT, CHINATURE INT, CHIORDREDIT INT, CHIORDREIMP INT,
  CHIRANGE INT, CHIRECEPT NVARCHAR(50), CHIREDUIT NVARCHAR(50), CHISUP FLOAT, chiType INT, CHIUPC INT, DCHECK NVARCHAR(50),
  DCHECKJ NVARCHAR(50), LOINC NVARCHAR(50), UNIID INT, VALNOR INT, VALNORINF FLOAT, VALNORSUP FLOAT);
CREATE TABLE beckman.DEMO (DEMIPP NVARCHAR(50), DEMNOM NVARCHAR(100));
CREATE TABLE beckman.HOST (HOSID INT, HOSNAME NVARCHAR(50));
CREATE TABLE beckman.TestItem (Id INT, ChiId INT);
CREATE TABLE beckman.TestRange (Id INT, TestItemId INT);
CREATE TABLE beckman.SampleDetails (TestRangeId INT, BarCode NVARCHAR(50));
CREATE TABLE beckman.TUBE (TUBID INT, DOSID INT, SAMPLEID NVARCHAR(50));
CREATE TABLE beckman.TRACERULE (tracegroupid INT, dosid INT);
CREATE TABLE beckman.TraceGroupRule (tracegroupid INT, tracetriggerid INT);
CREATE TABLE beckman.TraceTriggerRule (tracetriggerid INT, DOSID INT);
CREATE TABLE beckman.msgrule (dosid INT);
CREATE TABLE beckman.ruledemande (dosid INT);
CREATE TABLE beckman.deferwork (dosid INT);
CREATE TABLE beckman.demande (dosid INT);
CREATE TABLE beckman.scandata (tubid INT);
CREATE TABLE beckman.resultat (resid INT, tubid INT);
CREATE TABLE beckman.run (runid INT, tubid INT);
CREATE TABLE beckman.tubehisto (tubehistoid INT, tubid INT);
CREATE TABLE beckman.testHisto (tubeHistoID INT);
CREATE TABLE beckman.TestOrder (OrderID INT);
CREATE TABLE beckman.TubeOrder (OrderID INT, tubid INT);
CREATE TABLE beckman.aliquot (aliquotid NVARCHAR(50), tubid INT);
CREATE TABLE beckman.RoutePlan (RoutePlanID INT, TubID INT);
CREATE TABLE beckman.RoutePlanDestination (RoutePlanDestID INT, RoutePlanID INT);
CREATE TABLE beckman.RoutePlanTest (RoutePlanDestinationID INT);
CREATE TABLE beckman.RoutePlanException (RoutePlanID INT);
CREATE TABLE beckman.MiscField (tubid INT, anaid INT, runid INT, resid INT);
