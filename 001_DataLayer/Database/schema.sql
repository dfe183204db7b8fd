-- Tables of the shop's database (MariaDB in place of SQL Server; see shared/DESIGN.md).

CREATE TABLE Languages (
  LanguageID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  Code VARCHAR(10) NOT NULL,
  ImageName VARCHAR(255) NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0,
  IsDefault BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE PaymentTypes (
  PaymentTypeID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(50) NOT NULL
);

CREATE TABLE PaymentTypeTranslations (
  PaymentTypeID INT NOT NULL,
  LanguageID INT NOT NULL,
  Name VARCHAR(255) NOT NULL,
  PRIMARY KEY (PaymentTypeID, LanguageID)
);

CREATE TABLE Customers (
  CustomerID INT AUTO_INCREMENT PRIMARY KEY
);

CREATE TABLE Customers_PaymentTypes (
  CustomerID INT NOT NULL,
  PaymentTypeID INT NOT NULL,
  PRIMARY KEY (CustomerID, PaymentTypeID)
);

CREATE TABLE Customers_Languages (
  CustomerID INT NOT NULL,
  LanguageID INT NOT NULL,
  Position INT NOT NULL DEFAULT 0,
  IsDefault BOOLEAN NOT NULL DEFAULT 0,
  PRIMARY KEY (CustomerID, LanguageID)
);

CREATE TABLE Users (
  UserID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NULL
);
