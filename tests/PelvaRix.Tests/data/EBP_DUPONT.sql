-- Small EBP payroll database for the SQL Server stand-in: the tables and columns that the queries of src/ read.
CREATE TABLE Naf (id INTEGER, Caption TEXT);
INSERT INTO Naf VALUES (1, 'Boulangerie');
CREATE TABLE TimelessSociety (OwnerUCode INTEGER, main INTEGER, CompanyName TEXT, CompanyCivility TEXT, Address_Address1 TEXT, Address_Address2 TEXT,
  Address_ZipCode TEXT, Address_City TEXT, Contact_Phone TEXT, AdministrativeInformations_NafApeCode INTEGER);
INSERT INTO TimelessSociety VALUES (1, 1, 'Dupont SA', 'SA', '1 rue Haute', NULL, '75001', 'Paris', '0102030405', 1);
CREATE TABLE CategoryStatusSystem (Code TEXT, Description TEXT);
INSERT INTO CategoryStatusSystem VALUES ('CAD', 'Cadre');
CREATE TABLE PcsEseCodeComplement (code TEXT, Description TEXT);
INSERT INTO PcsEseCodeComplement VALUES ('VEN', 'Vendeur');
CREATE TABLE Service (code TEXT, Description TEXT);
INSERT INTO Service VALUES ('BOUT', 'Boutique');
CREATE TABLE PcsEseCode (code TEXT, Description TEXT);
INSERT INTO PcsEseCode VALUES ('462', 'Employé de commerce');
CREATE TABLE Person (Id INTEGER, SSNumber TEXT, BirthDate TEXT);
INSERT INTO Person VALUES (1, '180017500100112', '1980-01-15 00:00:00');
INSERT INTO Person VALUES (2, '290027500200213', '1990-02-20 00:00:00');
CREATE TABLE MaritalStatusSystem (Code TEXT, Description TEXT);
INSERT INTO MaritalStatusSystem VALUES ('M', 'Marié');
CREATE TABLE CivilityEmployeeSystem (Code TEXT, Description TEXT);
INSERT INTO CivilityEmployeeSystem VALUES ('1', 'Monsieur');
CREATE TABLE TimelessEmployee (OwnerUCode INTEGER, IdPerson INTEGER, Contact_Email TEXT, FirstRegistrationNumber TEXT, Description TEXT, SeniorityDate TEXT,
  ChildrenNumber INTEGER, CategoryStatus TEXT, Service TEXT, UCodeSociety INTEGER, MaritalStatus TEXT, Civility TEXT, Contact_Name TEXT, Contact_FirstName TEXT,
  Address_Address1 TEXT, Address_Address2 TEXT, Address_ZipCode TEXT, Address_City TEXT, PcsEseCode TEXT, Contact_CellPhone TEXT, PcsEseCodeComplement TEXT);
INSERT INTO TimelessEmployee VALUES (7, 1, 'jean.martin@dupont.example', 'M007', 'CDI', '2015-03-01 00:00:00', 2, 'CAD', 'BOUT', 1, 'M', '1', 'Martin', 'Jean',
  '5 rue Basse', NULL, '75002', 'Paris', '462', NULL, 'VEN');
-- Newly hired: no email yet, no payslip yet.
INSERT INTO TimelessEmployee VALUES (8, 2, NULL, 'M008', 'CDD', '2026-11-15 00:00:00', 0, 'CAD', 'BOUT', 1, 'M', '1', 'Leblanc', 'Anne',
  '9 rue Neuve', NULL, '75003', 'Paris', '462', NULL, 'VEN');
CREATE TABLE Paycheck (UCodeEmployee INTEGER, sysCreatedDate TEXT, TotalCpGot REAL, TotalCpTaken REAL, TotalCpGotN1 REAL, TotalCpTakenN1 REAL);
INSERT INTO Paycheck VALUES (7, '2026-10-31', 20, 5, 25, 20);
INSERT INTO Paycheck VALUES (7, '2026-11-30', 22.5, 5, 25, 22);
CREATE TABLE TimelessAbsences (OwnerUCode INTEGER, Description TEXT, OLCode TEXT);
INSERT INTO TimelessAbsences VALUES (3, 'Congés payés', 'CP');
