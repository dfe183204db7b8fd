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
  ParentCustomerID INT NULL,
  ImageName VARCHAR(255) NULL,
  DomainName VARCHAR(255) NULL,
  TreatDeliveryWeeksAsDaysForISPs BOOLEAN NOT NULL DEFAULT 0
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

-- Product catalogue (issue 7): products, their translations, images, prices, stocks and customer products.
CREATE TABLE Products (
  ProductID INT AUTO_INCREMENT PRIMARY KEY,
  SupplierID INT NOT NULL,
  ProductIdManual VARCHAR(50) NOT NULL,
  ImageName VARCHAR(255) NULL,
  ParentProductID INT NULL,
  StockParentProductID INT NULL,
  ProductBatchID INT NULL,
  OriginalProductID INT NULL,
  CustomerID INT NULL,
  UndersupplierID INT NULL,
  UndersupplierProductID VARCHAR(50) NULL,
  ProductionProductID INT NULL,
  BrandID INT NOT NULL DEFAULT 0,
  ProductUnitID INT NOT NULL DEFAULT 0,
  CurrencyID INT NOT NULL DEFAULT 0,
  PrintPricesCurrencyID INT NOT NULL DEFAULT 0,
  DeliveryWeeksFrom INT NOT NULL DEFAULT 1,
  DeliveryWeeksTo INT NOT NULL DEFAULT 2,
  MinimumOrder INT NOT NULL DEFAULT 1,
  MinimumProductionOrder INT NOT NULL DEFAULT 1,
  PiecesPerUnit INT NOT NULL DEFAULT 1,
  FixedUnits BOOLEAN NOT NULL DEFAULT 0,
  UnitWeight DOUBLE NULL, UnitHeight DOUBLE NULL, UnitWidth DOUBLE NULL, UnitDepth DOUBLE NULL, UnitDiameter DOUBLE NULL,
  UnitsPerCarton INT NULL, CartonWeight DOUBLE NULL, CartonHeight DOUBLE NULL, CartonWidth DOUBLE NULL, CartonDepth DOUBLE NULL,
  UnitsOnPallet INT NULL,
  HSCode VARCHAR(50) NULL,
  SupplierFamilyCode VARCHAR(50) NULL,
  SupplierProductBrand VARCHAR(100) NULL,
  SupplierIntraCode VARCHAR(50) NULL,
  CountryOfOrigin VARCHAR(50) NULL,
  TransportationOriginCountryCode VARCHAR(10) NULL,
  AllowOrderSketch BOOLEAN NOT NULL DEFAULT 0,
  SketchPrice DECIMAL(18,4) NULL,
  AllowOrderSampleWithoutLogo BOOLEAN NOT NULL DEFAULT 0,
  AllowOrderSampleWithLogo BOOLEAN NOT NULL DEFAULT 0,
  SampleWithoutLogoDeliveryDays INT NULL,
  SampleWithLogoDeliveryDays INT NULL,
  SampleWithoutLogoPrice DECIMAL(18,4) NULL,
  SampleWithLogoPrice DECIMAL(18,4) NULL,
  isInternalStockProduct BOOLEAN NOT NULL DEFAULT 0,
  isMarketingProduct BOOLEAN NOT NULL DEFAULT 0,
  isImported BOOLEAN NOT NULL DEFAULT 0,
  isDeleted BOOLEAN NOT NULL DEFAULT 0,
  StockBalance INT NULL,
  StockBalanceAlert INT NULL,
  OnStockFromDate DATETIME NULL,
  VisibleDate DATETIME NULL,
  DiscontinuedDate DATETIME NULL,
  ProductNewEndDate DATETIME NULL,
  ProductDiscountEndDate DATETIME NULL,
  ProductDiscountPercentage INT NULL,
  CreationDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  LastUpdateDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE Translations (
  TranslationID INT AUTO_INCREMENT PRIMARY KEY,
  LanguageID INT NOT NULL,
  ObjectID INT NOT NULL,
  ObjectType VARCHAR(50) NOT NULL,
  PropertyName VARCHAR(50) NOT NULL,
  PropertyValue LONGTEXT NULL
);

CREATE TABLE ProductImages (
  ProductImageID INT AUTO_INCREMENT PRIMARY KEY,
  ProductID INT NOT NULL,
  ImageName VARCHAR(255) NULL,
  LargeImageName VARCHAR(255) NULL,
  Position INT NULL,
  LogoPositionID INT NULL,
  ProductColorID INT NULL,
  ShowInProductDetails BOOLEAN NOT NULL DEFAULT 1
);

CREATE TABLE ProductPrices (
  ProductPriceID INT AUTO_INCREMENT PRIMARY KEY,
  ProductID INT NOT NULL,
  MinimumQuantity INT NOT NULL,
  MaximumQuantity INT NOT NULL,
  Price DECIMAL(18,4) NOT NULL,
  isFixedPrice BOOLEAN NOT NULL DEFAULT 0,
  ProductPricePosition INT NULL
);

CREATE TABLE ProductPrintPrices (
  ProductPrintPriceID INT AUTO_INCREMENT PRIMARY KEY,
  ProductPriceID INT NOT NULL,
  LogoTypeID INT NOT NULL,
  LogoPositionID INT NULL,
  NumberOfColors INT NOT NULL DEFAULT 0,
  IsFullColourPrint BOOLEAN NULL,
  LogoMaxAreaID INT NULL,
  isFixedLogo BOOLEAN NOT NULL DEFAULT 0,
  IsDefault BOOLEAN NOT NULL DEFAULT 0,
  Price DECIMAL(18,4) NOT NULL,
  ScreenChargesCost DECIMAL(18,4) NULL, SetupCost DECIMAL(18,4) NULL, HandlingCost DECIMAL(18,4) NULL,
  HandlingCostType VARCHAR(50) NULL, ToolCost DECIMAL(18,4) NULL,
  SupplierPrintTechniqueID INT NULL
);

CREATE TABLE ProductPriceCustomerFees (
  ProductPriceCustomerFeeID INT AUTO_INCREMENT PRIMARY KEY,
  ProductPriceID INT NOT NULL,
  CustomerID INT NOT NULL,
  CustomerFeePercentage DOUBLE NULL
);

CREATE TABLE ProductFutureStocks (
  FutureStockID INT AUTO_INCREMENT PRIMARY KEY,
  ProductID INT NOT NULL,
  Value INT NULL,
  Date DATETIME NULL
);

CREATE TABLE ProductDownloads (
  ProductDownloadID INT AUTO_INCREMENT PRIMARY KEY,
  ProductID INT NOT NULL,
  URL VARCHAR(500) NULL
);

CREATE TABLE Customers_Products (
  CustomerID INT NOT NULL,
  ProductID INT NOT NULL,
  ImageName VARCHAR(255) NULL,
  isApproved BOOLEAN NOT NULL DEFAULT 1,
  IsPublished BOOLEAN NOT NULL DEFAULT 1,
  IsLogoDisabled BOOLEAN NOT NULL DEFAULT 0,
  IsSampleWithoutLogoDisabled BOOLEAN NOT NULL DEFAULT 0,
  IsSampleWithLogoDisabled BOOLEAN NOT NULL DEFAULT 0,
  UnitHeight DOUBLE NULL, UnitWidth DOUBLE NULL, UnitDepth DOUBLE NULL,
  HSCode VARCHAR(50) NULL,
  ProductDiscountPercentage INT NULL,
  ProductDiscountEndDate DATETIME NULL,
  PRIMARY KEY (CustomerID, ProductID)
);

CREATE TABLE CustomerProductFixedLogos (
  CustomerID INT NOT NULL,
  ProductID INT NOT NULL,
  LogoTypeID INT NOT NULL,
  NumberOfColors INT NOT NULL DEFAULT 0,
  LogoPositionID INT NULL,
  LogoMaxAreaID INT NULL
);

CREATE TABLE CustomerProductImages (
  ProductImageID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NOT NULL,
  ProductID INT NOT NULL,
  ImageName VARCHAR(255) NULL,
  LargeImageName VARCHAR(255) NULL,
  Position INT NULL,
  LogoPositionID INT NULL,
  ProductColorID INT NULL,
  ShowInProductDetails BOOLEAN NOT NULL DEFAULT 1
);

CREATE TABLE CustomerProductTranslations (
  TranslationID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NOT NULL,
  LanguageID INT NOT NULL,
  ObjectID INT NOT NULL,
  ObjectType VARCHAR(50) NOT NULL,
  PropertyName VARCHAR(50) NOT NULL,
  PropertyValue LONGTEXT NULL
);

CREATE TABLE SearchPhrases (
  SearchPhraseID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NULL,
  SearchPhrase VARCHAR(255) NOT NULL,
  SearchDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE Suppliers (
  SupplierID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  QualityLevel INT NULL
);

CREATE TABLE Currencies (
  CurrencyID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(3) NOT NULL,
  Symbol VARCHAR(3) NOT NULL,
  IsDefault BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE ProductColors (
  ProductColorID INT AUTO_INCREMENT PRIMARY KEY,
  ParentColorID INT NULL,
  ColorCode VARCHAR(255) NULL
);

CREATE TABLE Products_ProductColors (
  ProductID INT NOT NULL,
  ProductColorID INT NOT NULL,
  MOQ INT NOT NULL DEFAULT 0,
  PRIMARY KEY (ProductID, ProductColorID)
);

CREATE TABLE Products_ProductSizes (
  ProductID INT NOT NULL,
  ProductSizeID INT NOT NULL,
  PRIMARY KEY (ProductID, ProductSizeID)
);

CREATE TABLE ProductOptions (
  ProductOptionID INT AUTO_INCREMENT PRIMARY KEY,
  ProductPropertyID INT NOT NULL
);

CREATE TABLE Products_ProductOptions (
  ProductID INT NOT NULL,
  ProductOptionID INT NOT NULL,
  PRIMARY KEY (ProductID, ProductOptionID)
);

CREATE TABLE ProductAdditionalCosts (
  ProductAdditionalCostID INT AUTO_INCREMENT PRIMARY KEY,
  ProductID INT NOT NULL,
  Price DECIMAL(18,4) NOT NULL,
  CurrencyID INT NOT NULL,
  ProductAdditionalCostTypeID INT NOT NULL,
  isOptional BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE ProductAdditionalCostOptions (
  ProductAdditionalCostOptionID INT AUTO_INCREMENT PRIMARY KEY,
  ProductAdditionalCostID INT NOT NULL,
  Price DECIMAL(18,4) NOT NULL
);

CREATE TABLE Categories (
  CategoryID INT AUTO_INCREMENT PRIMARY KEY,
  ParentID INT NULL,
  CustomerID INT NULL,
  SupplierCategoryID VARCHAR(100) NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE Products_Categories (
  ProductID INT NOT NULL,
  CategoryID INT NOT NULL,
  CustomerID INT NOT NULL DEFAULT 0,
  PRIMARY KEY (ProductID, CategoryID, CustomerID)
);

CREATE TABLE LogoTypes (
  LogoTypeID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(50) NOT NULL
);

CREATE TABLE ProductionLines (
  ProductionLineID INT AUTO_INCREMENT PRIMARY KEY,
  ProductID INT NOT NULL
);

CREATE TABLE ProductionLinePrices (
  ProductionLinePriceID INT AUTO_INCREMENT PRIMARY KEY,
  ProductionLineID INT NOT NULL,
  MinimumQuantity INT NOT NULL,
  MaximumQuantity INT NOT NULL,
  Price DECIMAL(18,4) NOT NULL,
  isFixedPrice BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE ProductionLinePrintPrices (
  ProductionLinePrintPriceID INT AUTO_INCREMENT PRIMARY KEY,
  ProductionLinePriceID INT NOT NULL,
  LogoTypeID INT NOT NULL,
  NumberOfColors INT NOT NULL DEFAULT 0,
  LogoPositionID INT NULL,
  LogoMaxAreaID INT NULL,
  isFixedLogo BOOLEAN NOT NULL DEFAULT 0,
  Price DECIMAL(18,4) NOT NULL
);
