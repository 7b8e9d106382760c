-- Sample partners and CIM_<partner>_<yyyy>_<mm> tables (which another program makes), for the tests and for
-- trying the Data Analysis screen by hand. Loaded after Database.sql.
USE DorreTra;
INSERT INTO AP_Partner (Code, ShortName) VALUES ('1001', 'Partner One'), ('1002', 'Partner Two'), ('1003', 'Partner Three');
INSERT INTO AP_ItemMap (PartnerCode, PartnerItemc, ApolloRop) VALUES ('1001', 'I2', 'AR2');
USE VeltedexSync;
CREATE TABLE CIM_1001_2025_04 (Trntype varchar(5), PartnerCode varchar(10), FinMonth int, FinYear int, Itemc varchar(20),
  RopCode varchar(20), ItemName varchar(100), CompName varchar(100), CustType varchar(50), PartyAltercode varchar(20),
  PartyName varchar(100), Pin varchar(10), IssuedQty decimal(18,2), OrderQty decimal(18,2), Cost decimal(18,2),
  Srate decimal(18,2), GrossValue decimal(18,2), NetValue decimal(18,2), TaxAmt decimal(18,2), DisAmt decimal(18,2),
  ScmPerAmt decimal(18,2), AvgDisValue decimal(18,2), AvgScmValue decimal(18,2), OrderValue decimal(18,2),
  skufillrate decimal(18,2), valuefillrate decimal(18,2), ClQty decimal(18,2), ClValue decimal(18,2), invCount int,
  CancelCount int, OrderItems int, IssueItems int);
INSERT INTO CIM_1001_2025_04 VALUES
  ('SB', '1001', 4, 2025, 'I1', 'R1', 'Item One', 'Comp A', 'Apollo Store', 'C1', 'Cust One', '500001', 10, 12, 8, 10, 100, 90, 5, 10, 2, 10, 2, 120, 1, 1, 50, 400, 2, 0, 12, 10),
  ('SB', '1001', 4, 2025, 'I1', 'R1', 'Item One', 'Comp A', 'Retail', 'C2', 'Cust Two', '500002', 5, 5, 8, 10, 50, 50, 2.5, 0, 0, 0, 0, 50, 1, 1, 50, 400, 1, 1, 6, 5),
  ('SB', '1001', 4, 2025, 'I2', 'R2', 'Item Two', 'Comp B', 'Retail', 'C2', 'Cust Two', '500002', 4, 4, 20, 25, 100, 100, 5, 0, 0, 0, 0, 100, 1, 1, 10, 200, 1, 1, 4, 4),
  ('SR', '1001', 4, 2025, 'I1', 'R1', 'Item One', 'Comp A', 'Retail', 'C2', 'Cust Two', '500002', 1, 0, 8, 10, 10, 10, 0.5, 0, 0, 0, 0, 0, 0, 0, 50, 400, 0, 0, 0, 1);
SELECT * INTO CIM_1001_2026_03 FROM CIM_1001_2025_04;
UPDATE CIM_1001_2026_03 SET FinMonth = 3, FinYear = 2026, IssuedQty = IssuedQty * 2;
SELECT * INTO CIM_1001_2025_03 FROM CIM_1001_2025_04;
UPDATE CIM_1001_2025_03 SET FinMonth = 3;
SELECT * INTO CIM_1002_2025_04 FROM CIM_1001_2025_04;
UPDATE CIM_1002_2025_04 SET PartnerCode = '1002';
-- lacks the columns that the reports read: Partner Three shows a report's SQL error path
SELECT Trntype, PartnerCode, FinMonth, FinYear INTO CIM_1003_2025_05 FROM CIM_1001_2025_04;
UPDATE CIM_1003_2025_05 SET PartnerCode = '1003', FinMonth = 5;
