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
  CustomerID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NULL,
  Country VARCHAR(10) NULL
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

-- Price settings (issue 10): additional and governmental costs, logos, print prices, profits, commissions, fees, handling costs.

CREATE TABLE Translations (
  TranslationID INT AUTO_INCREMENT PRIMARY KEY,
  LanguageID INT NOT NULL,
  ObjectID INT NOT NULL,
  ObjectType VARCHAR(50) NOT NULL,
  PropertyName VARCHAR(50) NOT NULL,
  PropertyValue LONGTEXT NULL
);

CREATE TABLE TranslationProperties (
  ObjectType VARCHAR(50) NOT NULL,
  PropertyName VARCHAR(50) NOT NULL,
  PRIMARY KEY (ObjectType, PropertyName)
);

CREATE TABLE Currencies (
  CurrencyID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(3) NOT NULL
);

CREATE TABLE Suppliers (
  SupplierID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NULL
);

CREATE TABLE VATRates (
  VATRateID INT AUTO_INCREMENT PRIMARY KEY,
  CountryAlpha2Code VARCHAR(2) NOT NULL,
  Percentage DOUBLE NOT NULL,
  ValidFrom DATETIME NOT NULL,
  ValidTo DATETIME NOT NULL
);

CREATE TABLE ProductAdditionalCosts (
  ProductAdditionalCostID INT AUTO_INCREMENT PRIMARY KEY,
  SupplierID INT NULL,
  DefaultPrice DECIMAL(18,4) NULL,
  DefaultCurrencyID INT NULL,
  DefaultProductAdditionalCostTypeID INT NULL,
  DefaultIsOptional BOOLEAN NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE ProductAdditionalCostOptions (
  ProductAdditionalCostOptionID INT AUTO_INCREMENT PRIMARY KEY,
  ProductAdditionalCostID INT NOT NULL,
  DefaultPrice DECIMAL(18,4) NULL
);

CREATE TABLE ProductGovernmentalCosts (
  ProductGovernmentalCostID INT AUTO_INCREMENT PRIMARY KEY,
  SupplierID INT NULL,
  Country VARCHAR(10) NULL,
  DefaultPrice DECIMAL(18,4) NULL,
  DefaultCurrencyID INT NULL,
  DefaultProductAdditionalCostTypeID INT NULL,
  DefaultIsOptional BOOLEAN NULL
);

CREATE TABLE LogoTypes (
  LogoTypeID INT AUTO_INCREMENT PRIMARY KEY,
  SupplierID INT NULL,
  Code VARCHAR(50) NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE LogoPositions (
  LogoPositionID INT AUTO_INCREMENT PRIMARY KEY,
  SupplierID INT NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE LogoMaxAreas (
  LogoMaxAreaID INT AUTO_INCREMENT PRIMARY KEY,
  SupplierID INT NULL,
  Width DOUBLE NULL,
  Height DOUBLE NULL,
  Diameter DOUBLE NULL,
  Surface DOUBLE NULL,
  Description VARCHAR(255) NULL
);

CREATE TABLE SupplierPrintPrices (
  SupplierPrintPriceID INT AUTO_INCREMENT PRIMARY KEY,
  SupplierID INT NOT NULL,
  CurrencyID INT NOT NULL,
  LogoTypeID INT NOT NULL,
  NumberOfColors INT NOT NULL,
  Price DECIMAL(18,4) NOT NULL,
  ScreenChargesCost DECIMAL(18,4) NULL,
  SetupCost DECIMAL(18,4) NULL,
  HandlingCost DECIMAL(18,4) NULL,
  HandlingCostTypeID INT NULL,
  ToolCost DECIMAL(18,4) NULL,
  LogoPositionID INT NULL,
  LogoMaxAreaID INT NULL
);

CREATE TABLE SupplierProfits (
  SupplierProfitID INT AUTO_INCREMENT PRIMARY KEY,
  SupplierID INT NOT NULL,
  CustomerID INT NOT NULL,
  ValidFrom DATETIME NOT NULL,
  ValidTo DATETIME NOT NULL
);

CREATE TABLE SupplierProfitRates (
  SupplierProfitRateID INT AUTO_INCREMENT PRIMARY KEY,
  SupplierProfitID INT NOT NULL,
  Percentage DOUBLE NOT NULL,
  ProductPricePosition INT NOT NULL
);

CREATE TABLE EvraFenCommissions (
  EvraFenCommissionID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NOT NULL,
  ValidFrom DATETIME NOT NULL,
  ValidTo DATETIME NOT NULL
);

CREATE TABLE EvraFenCommissionRates (
  EvraFenCommissionRateID INT AUTO_INCREMENT PRIMARY KEY,
  EvraFenCommissionID INT NOT NULL,
  Percentage DOUBLE NOT NULL,
  ProductPricePosition INT NOT NULL
);

CREATE TABLE CustomerFee (
  CustomerFeeID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NOT NULL,
  ChildCustomerID INT NULL,
  ValidFrom DATETIME NOT NULL,
  ValidTo DATETIME NOT NULL
);

CREATE TABLE CustomerFeeRates (
  CustomerFeeRateID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerFeeID INT NOT NULL,
  Percentage DOUBLE NOT NULL,
  ProductPricePosition INT NOT NULL
);

CREATE TABLE TransportationHandlingCostPrices (
  TransportationHandlingCostPriceID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NOT NULL,
  PricePerOrderItem DECIMAL(18,4) NOT NULL,
  MinimumPricePerSuborder DECIMAL(18,4) NOT NULL,
  CurrencyID INT NOT NULL,
  ValidFrom DATETIME NOT NULL,
  ValidTo DATETIME NOT NULL
);
-- end of issue 10's tables
