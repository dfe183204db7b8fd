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
  Name VARCHAR(255) NULL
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
  CustomerID INT NULL,
  Username VARCHAR(255) NULL,
  Name VARCHAR(255) NULL
);

-- Product attributes (issue 8): sizes, colours, properties, tags, roles, groups, batches, blocks, likes, reviews.

CREATE TABLE Translations (
  TranslationID INT AUTO_INCREMENT PRIMARY KEY,
  LanguageID INT NOT NULL,
  ObjectID INT NOT NULL,
  ObjectType VARCHAR(50) NOT NULL,
  PropertyName VARCHAR(50) NOT NULL,
  PropertyValue LONGTEXT NULL,
  KEY (ObjectType, ObjectID)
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
  ProductGroupID INT NULL,
  ProductBatchID INT NULL,
  ParentProductID INT NULL,
  StockParentProductID INT NULL,
  DeliveryWeeksFrom INT NULL,
  DeliveryWeeksTo INT NULL,
  MinimumOrder INT NULL,
  MinimumProductionOrder INT NULL,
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

CREATE TABLE Currencies (
  CurrencyID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(10) NULL,
  Symbol VARCHAR(10) NULL
);

CREATE TABLE Suppliers (
  SupplierID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NULL
);

CREATE TABLE ProductSizes (
  ProductSizeID INT AUTO_INCREMENT PRIMARY KEY,
  SupplierID INT NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE Products_ProductSizes (
  ProductID INT NOT NULL,
  ProductSizeID INT NOT NULL,
  MOQ INT NOT NULL DEFAULT 0,
  PRIMARY KEY (ProductID, ProductSizeID)
);

CREATE TABLE ProductColors (
  ProductColorID INT AUTO_INCREMENT PRIMARY KEY,
  SupplierID INT NULL,
  ParentColorID INT NULL,
  ColorCode VARCHAR(255) NULL,
  SupplierColorID VARCHAR(50) NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE Products_ProductColors (
  ProductID INT NOT NULL,
  ProductColorID INT NOT NULL,
  MOQ INT NOT NULL DEFAULT 0,
  PRIMARY KEY (ProductID, ProductColorID)
);

CREATE TABLE ProductProperties (
  ProductPropertyID INT AUTO_INCREMENT PRIMARY KEY,
  SupplierID INT NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE ProductOptions (
  ProductOptionID INT AUTO_INCREMENT PRIMARY KEY,
  ProductPropertyID INT NOT NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE Products_ProductOptions (
  ProductID INT NOT NULL,
  ProductOptionID INT NOT NULL,
  MOQ INT NOT NULL DEFAULT 0,
  isDefault BOOLEAN NOT NULL DEFAULT 0,
  PRIMARY KEY (ProductID, ProductOptionID)
);

CREATE TABLE ProductTagsGroups (
  ProductTagsGroupID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NOT NULL,
  SortOrder INT NOT NULL DEFAULT 0
);

CREATE TABLE ProductTags (
  ProductTagID INT AUTO_INCREMENT PRIMARY KEY,
  ProductTagsGroupID INT NOT NULL,
  SortOrder INT NOT NULL DEFAULT 0
);

CREATE TABLE Products_ProductTags (
  ProductTagID INT NOT NULL,
  ProductID INT NOT NULL,
  PRIMARY KEY (ProductTagID, ProductID)
);

CREATE TABLE ProductRoles (
  ProductRoleID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NOT NULL,
  Name VARCHAR(100) NOT NULL,
  UNIQUE KEY (CustomerID, Name)
);

CREATE TABLE Products_ProductRoles (
  ProductRoleID INT NOT NULL,
  ProductID INT NOT NULL,
  PRIMARY KEY (ProductRoleID, ProductID)
);

CREATE TABLE Users_ProductRoles (
  ProductRoleID INT NOT NULL,
  UserID INT NOT NULL,
  PRIMARY KEY (ProductRoleID, UserID)
);

CREATE TABLE BillboardAds_ProductRoles (
  ProductRoleID INT NOT NULL,
  BillboardAdID INT NOT NULL,
  PRIMARY KEY (ProductRoleID, BillboardAdID)
);

CREATE TABLE ProductGroups (
  ProductGroupID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  SupplierID INT NULL
);

CREATE TABLE ProductBatches (
  ProductBatchID INT AUTO_INCREMENT PRIMARY KEY,
  BatchCode VARCHAR(50) NOT NULL,
  SupplierID INT NULL,
  CustomerID INT NULL,
  Name VARCHAR(255) NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE ProductBlocks (
  ProductBlockID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NOT NULL,
  ImageName VARCHAR(100) NULL,
  VisibleFrom DATETIME NULL,
  IsVisible BOOLEAN NULL,
  VisibleTo DATETIME NULL,
  BlockColor VARCHAR(50) NULL,
  TextColor VARCHAR(50) NULL,
  SortOrder INT NOT NULL DEFAULT 0
);

CREATE TABLE ProductBlocks_Products (
  ProductBlockID INT NOT NULL,
  ProductID INT NOT NULL,
  PRIMARY KEY (ProductBlockID, ProductID)
);

CREATE TABLE ProductLikes (
  ProductLikeID INT AUTO_INCREMENT PRIMARY KEY,
  ProductID INT NOT NULL,
  UserID INT NOT NULL,
  Quantity INT NOT NULL DEFAULT 0,
  LikeDate DATETIME NOT NULL
);

CREATE TABLE ProductReviews (
  ProductReviewID INT AUTO_INCREMENT PRIMARY KEY,
  ProductID INT NOT NULL,
  UserID INT NOT NULL,
  `Rank` INT NULL,
  Title VARCHAR(100) NULL,
  Comment LONGTEXT NULL,
  ReviewDate DATETIME NOT NULL
);
