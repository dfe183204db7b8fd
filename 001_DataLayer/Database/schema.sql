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

-- Categories, bulk category operations and campaigns (issue 9)

CREATE TABLE Categories (
  CategoryID INT AUTO_INCREMENT PRIMARY KEY,
  ParentID INT NULL,
  CustomerID INT NULL,
  ImageName VARCHAR(100) NULL,
  IconName VARCHAR(100) NULL,
  SupplierID INT NULL,
  SupplierCategoryID VARCHAR(100) NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0
);

-- the categories of a web shop, each under the web shop's own parent category
CREATE TABLE Customers_Categories (
  CustomerID INT NOT NULL,
  CategoryID INT NOT NULL,
  ParentID INT NULL,
  PRIMARY KEY (CustomerID, CategoryID)
);

-- products in categories: CustomerID 0 on Link Platform, else on that web shop
CREATE TABLE Products_Categories (
  ProductID INT NOT NULL,
  CategoryID INT NOT NULL,
  CustomerID INT NOT NULL DEFAULT 0,
  PRIMARY KEY (ProductID, CategoryID, CustomerID)
);

CREATE TABLE PackingTypes (
  PackingTypeID INT AUTO_INCREMENT PRIMARY KEY,
  PackingType VARCHAR(20) NOT NULL,
  Name VARCHAR(100) NOT NULL
);

CREATE TABLE Campaigns (
  CampaignId INT AUTO_INCREMENT PRIMARY KEY,
  CampaignName VARCHAR(255) NOT NULL,
  CampaignDesc VARCHAR(1000) NULL,
  ValidFrom DATETIME NULL,
  ValidTo DATETIME NULL,
  IsActive BOOLEAN NOT NULL DEFAULT 0,
  CreatedBy INT NULL,
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE CampaignProducts (
  CampaignId INT NOT NULL,
  ProductId INT NOT NULL,
  UserId INT NULL,
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (CampaignId, ProductId)
);

-- reward points credited to users under a campaign
CREATE TABLE Rewards (
  RewardId INT AUTO_INCREMENT PRIMARY KEY,
  UserId INT NOT NULL,
  CampaignId INT NOT NULL,
  RewardPoints DECIMAL(18,4) NOT NULL DEFAULT 0,
  ExpiryDate DATETIME NULL,
  IsActive BOOLEAN NOT NULL DEFAULT 1,
  Description VARCHAR(1000) NULL,
  Action VARCHAR(50) NULL,
  IsPointAdd BOOLEAN NOT NULL DEFAULT 1,
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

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

CREATE TABLE Products (
  ProductID INT AUTO_INCREMENT PRIMARY KEY,
  ProductIdManual VARCHAR(50) NULL,
  SupplierID INT NULL,
  ImageName VARCHAR(255) NULL,
  ProductBatchID INT NULL,
  ParentProductID INT NULL,
  StockParentProductID INT NULL,
  DeliveryWeeksFrom INT NULL,
  DeliveryWeeksTo INT NULL,
  MinimumOrder INT NULL,
  StockBalance INT NULL,
  isInternalStockProduct BOOLEAN NOT NULL DEFAULT 0,
  isMarketingProduct BOOLEAN NOT NULL DEFAULT 0,
  BrandID INT NOT NULL DEFAULT 0
);

CREATE TABLE ProductFutureStocks (
  FutureStockID INT AUTO_INCREMENT PRIMARY KEY,
  ProductID INT NOT NULL,
  Value INT NULL,
  Date DATETIME NULL
);

CREATE TABLE ProductColors (
  ProductColorID INT AUTO_INCREMENT PRIMARY KEY,
  ParentColorID INT NULL,
  ColorCode VARCHAR(255) NULL
);

CREATE TABLE Products_ProductColors (
  ProductID INT NOT NULL,
  ProductColorID INT NOT NULL,
  PRIMARY KEY (ProductID, ProductColorID)
);

CREATE TABLE Products_ProductTags (
  ProductID INT NOT NULL,
  ProductTagID INT NOT NULL,
  PRIMARY KEY (ProductID, ProductTagID)
);
