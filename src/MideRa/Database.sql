-- DorreTra's databases: VeltedexSync, where the CIM_<partner>_<yyyy>_<mm> tables come in from another program
-- and the Data Analysis reports are made, and the program's own database with the tables the screen reads.
CREATE DATABASE VeltedexSync;
CREATE DATABASE DorreTra;
USE DorreTra;
CREATE TABLE AP_Partner (Code varchar(20) NOT NULL PRIMARY KEY, ShortName varchar(100) NOT NULL);
CREATE TABLE AP_ItemMap (PartnerCode varchar(20) NOT NULL, PartnerItemc varchar(50) NOT NULL, ApolloRop varchar(50) NULL);
