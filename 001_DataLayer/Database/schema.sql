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
  ParentCustomerID INT NULL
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

-- Reference data and site content (issue 6): currencies, exchange rates, countries, VAT, translations,
-- themes, social medias, footer links, billboard ads, folders, object change history, news subscriptions,
-- product units, brands, additional cost types, supplier print techniques.

CREATE TABLE Currencies (
  CurrencyID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(20) NOT NULL,
  Code VARCHAR(3) NOT NULL,
  Symbol VARCHAR(3) NOT NULL,
  Position INT NOT NULL DEFAULT 0,
  ParentCurrencyID INT NULL,
  IsDefault BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE Customers_Currencies (
  CustomerID INT NOT NULL,
  CurrencyID INT NOT NULL,
  Position INT NOT NULL,
  PRIMARY KEY (CustomerID, CurrencyID)
);

CREATE TABLE CurrencyExchangeRateLists (
  CurrencyExchangeRateListID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NOT NULL,
  ValidFrom DATETIME NOT NULL,
  ValidTo DATETIME NOT NULL
);

CREATE TABLE CurrencyExchangeRates (
  CurrencyExchangeRateID INT AUTO_INCREMENT PRIMARY KEY,
  CurrencyExchangeRateListID INT NOT NULL,
  CurrencyID INT NOT NULL,
  ExchangeRate DECIMAL(18,4) NOT NULL
);

CREATE TABLE Countries (
  CountryID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(250) NOT NULL,
  Alpha2Code VARCHAR(2) NOT NULL,
  Alpha3Code VARCHAR(3) NULL,
  CurrencyID INT NULL,
  isVATNumberMandatory BOOLEAN NOT NULL DEFAULT 0,
  isCountry BOOLEAN NOT NULL DEFAULT 1,
  isTransportationOriginCountry BOOLEAN NOT NULL DEFAULT 0,
  PostalRegex VARCHAR(255) NULL,
  PostalCodeFormat VARCHAR(100) NULL,
  VaildPostalcode VARCHAR(50) NULL
);

CREATE TABLE Customers_Countries (
  CustomerID INT NOT NULL,
  CountryID INT NOT NULL,
  PRIMARY KEY (CustomerID, CountryID)
);

CREATE TABLE VATRates (
  VATRateID INT AUTO_INCREMENT PRIMARY KEY,
  CountryAlpha2Code VARCHAR(2) NOT NULL,
  Percentage DOUBLE NOT NULL,
  ValidFrom DATETIME NOT NULL,
  ValidTo DATETIME NOT NULL
);

CREATE TABLE Translations (
  TranslationID INT AUTO_INCREMENT PRIMARY KEY,
  LanguageID INT NOT NULL,
  ObjectID INT NOT NULL,
  ObjectType VARCHAR(50) NOT NULL,
  PropertyName VARCHAR(50) NOT NULL,
  PropertyValue LONGTEXT NULL
);

CREATE TABLE Themes (
  ThemeID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  Main VARCHAR(20) NULL,
  Lable VARCHAR(20) NULL,
  Alert VARCHAR(20) NULL,
  ButtonHover VARCHAR(20) NULL
);

CREATE TABLE SocialMedias (
  SocialMediaID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  ShortCode VARCHAR(20) NOT NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE FooterLinks (
  FooterLinkID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NULL,
  Position INT NOT NULL
);

CREATE TABLE BillboardAds (
  BillboardAdID INT AUTO_INCREMENT PRIMARY KEY,
  ImageName VARCHAR(100) NULL,
  AdURL VARCHAR(500) NULL,
  CustomerID INT NULL,
  SupplierID INT NULL,
  VisibleOnEvraFen BOOLEAN NOT NULL DEFAULT 0,
  LanguageID INT NULL,
  Position INT NOT NULL
);

CREATE TABLE ProductRoles (
  ProductRoleID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL
);

CREATE TABLE BillboardAds_ProductRoles (
  BillboardAdID INT NOT NULL,
  ProductRoleID INT NOT NULL,
  PRIMARY KEY (BillboardAdID, ProductRoleID)
);

CREATE TABLE Folders (
  FolderID INT AUTO_INCREMENT PRIMARY KEY,
  ParentFolderID INT NULL,
  UserID INT NOT NULL,
  FolderTitle VARCHAR(400) NULL,
  Type VARCHAR(50) NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE FolderProducts (
  FolderID INT NOT NULL,
  ProductID INT NOT NULL,
  CreationDate DATETIME NOT NULL,
  PRIMARY KEY (FolderID, ProductID)
);

CREATE TABLE ObjectChangeHistory (
  HistoryID CHAR(36) PRIMARY KEY,
  LogDate DATETIME NOT NULL,
  UserID INT NULL,
  MethodCalled VARCHAR(10) NULL,
  WSPath VARCHAR(500) NULL,
  WSRawURL VARCHAR(1000) NULL,
  WSQueryString VARCHAR(1000) NULL,
  ColumnIDTitle VARCHAR(100) NULL,
  ColumnIDValue VARCHAR(100) NULL,
  Object VARCHAR(100) NULL,
  SerializedJSONRequest LONGTEXT NULL,
  ActionType VARCHAR(20) NULL
);

CREATE TABLE NewsLetterSubscriptions (
  NewsLetterID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NULL,
  Email VARCHAR(255) NULL,
  PhoneNumber VARCHAR(50) NULL,
  CustomerID INT NULL,
  CompanyName VARCHAR(255) NULL,
  Subscription BOOLEAN NOT NULL DEFAULT 1,
  CreationDate DATETIME NOT NULL,
  UNIQUE KEY (CustomerID, Email)
);

CREATE TABLE ProductUnits (
  ProductUnitID INT AUTO_INCREMENT PRIMARY KEY,
  isDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE Brands (
  BrandId INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NOT NULL,
  Description LONGTEXT NULL,
  IsActive BOOLEAN NOT NULL DEFAULT 1,
  ImageName VARCHAR(255) NULL
);

CREATE TABLE Products (
  ProductID INT AUTO_INCREMENT PRIMARY KEY,
  BrandId INT NULL
);

CREATE TABLE ProductAdditionalCostTypes (
  ProductAdditionalCostTypeID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(50) NOT NULL
);

CREATE TABLE SupplierPrintTechniques (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  SupplierID INT NOT NULL,
  TechniqueId VARCHAR(100) NOT NULL,
  TechniqueDescription VARCHAR(500) NULL,
  LogoTypeID INT NOT NULL,
  LogoTypeName VARCHAR(100) NULL
);
