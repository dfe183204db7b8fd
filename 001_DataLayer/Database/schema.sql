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
  Country VARCHAR(10) NULL,
  CompanyName VARCHAR(255) NULL,
  ContactEmail VARCHAR(255) NULL,
  ParentCustomerID INT NULL,
  SupplierID INT NULL,
  Address VARCHAR(255) NULL,
  City VARCHAR(100) NULL,
  ZipCode VARCHAR(20) NULL,
  VAT VARCHAR(50) NULL,
  ImageName VARCHAR(255) NULL,
  ContactPerson VARCHAR(255) NULL,
  ContactNumber VARCHAR(50) NULL,
  BankName VARCHAR(255) NULL,
  AccountNumber VARCHAR(50) NULL,
  SwiftNumber VARCHAR(50) NULL,
  IbanNumber VARCHAR(50) NULL,
  DomainName VARCHAR(255) NULL,
  isSocialMediaSharingEnabled BOOLEAN NOT NULL DEFAULT 1,
  OrderConfirmationOnlyForISPs BOOLEAN NOT NULL DEFAULT 0,
  SalesEmail VARCHAR(255) NULL,
  SupportEmail VARCHAR(255) NULL,
  SalesLinkEmail VARCHAR(255) NULL,
  Website VARCHAR(255) NULL,
  OrderNotificationAlarmWeeks INT NULL,
  LayoutColor VARCHAR(50) NULL,
  FontColor VARCHAR(50) NULL,
  FontType VARCHAR(100) NULL,
  BackgroundImage VARCHAR(255) NULL,
  SapID VARCHAR(50) NULL,
  LinkFacebook VARCHAR(255) NULL,
  LinkInstagram VARCHAR(255) NULL,
  LinkTwitter VARCHAR(255) NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0,
  ShowFixedPrices BOOLEAN NOT NULL DEFAULT 0,
  ShowProductUnits BOOLEAN NOT NULL DEFAULT 0,
  AllowOrderSample BOOLEAN NOT NULL DEFAULT 0,
  PasswordProtected BOOLEAN NOT NULL DEFAULT 0,
  LN31ID VARCHAR(50) NULL,
  LinkGoogleplus VARCHAR(255) NULL,
  LinkLinkedin VARCHAR(255) NULL,
  isPrivate VARCHAR(10) NULL,
  isWebShopActive BOOLEAN NOT NULL DEFAULT 0,
  DefaultLanguageID INT NOT NULL DEFAULT 0,
  DefaultCurrencyID INT NOT NULL DEFAULT 0,
  HomePageCategoryID INT NULL,
  FirstSubcategoryRule BOOLEAN NOT NULL DEFAULT 0,
  ShowPricesIncludingVAT BOOLEAN NOT NULL DEFAULT 0,
  ShowSupplierRating BOOLEAN NOT NULL DEFAULT 0,
  ShowAdvancedSearchBranding BOOLEAN NOT NULL DEFAULT 0,
  PaymentTermsNumberOfDays INT NOT NULL DEFAULT 0,
  DefaultInvoiceType INT NOT NULL DEFAULT 0,
  PDPNoBrandingConfirmation BOOLEAN NOT NULL DEFAULT 1,
  EnableProductRoles BOOLEAN NOT NULL DEFAULT 0,
  ShowAdvancedSearchColors BOOLEAN NOT NULL DEFAULT 1,
  ShowAdvancedSearchPrices BOOLEAN NOT NULL DEFAULT 1,
  ShowSortByFilter BOOLEAN NOT NULL DEFAULT 1,
  ShowFiltersOnHomePage BOOLEAN NOT NULL DEFAULT 0,
  RequireUsersApproval BOOLEAN NOT NULL DEFAULT 0,
  UseChildCurrencyWhenPossible BOOLEAN NOT NULL DEFAULT 0,
  ShowJoinOrdersOnHomePage BOOLEAN NOT NULL DEFAULT 1,
  UseManualIdWhenSortingByNewestOldest BOOLEAN NOT NULL DEFAULT 0,
  ShowAllProductsInSortByFilter BOOLEAN NOT NULL DEFAULT 1,
  EnableProductTags BOOLEAN NOT NULL DEFAULT 0,
  ShowCategoriesOnHomePage BOOLEAN NOT NULL DEFAULT 0,
  ShopDetailsName VARCHAR(255) NULL,
  EnableCookiePolicy BOOLEAN NOT NULL DEFAULT 0,
  ChangeDeliveryDateText BOOLEAN NOT NULL DEFAULT 0,
  TreatDeliveryWeeksAsDaysForISPs BOOLEAN NOT NULL DEFAULT 0,
  EnableNewsletterSignupLink BOOLEAN NOT NULL DEFAULT 1,
  IsSendEmailCheckedByDefault BOOLEAN NOT NULL DEFAULT 1,
  IsOpenBook BOOLEAN NOT NULL DEFAULT 0,
  CustomerUpdateDate DATETIME NULL,
  RegistrationNumber VARCHAR(50) NULL,
  IFSC VARCHAR(50) NULL,
  FavIcon VARCHAR(255) NULL,
  IsWebshopEnableStatus BOOLEAN NOT NULL DEFAULT 0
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
  Name VARCHAR(255) NULL,
  PhoneNumber VARCHAR(50) NULL,
  Email VARCHAR(255) NULL,
  EmailForInvoices VARCHAR(255) NULL,
  DiscountPercentage DOUBLE NULL,
  Password VARCHAR(255) NULL,
  UserGuid CHAR(36) NULL,
  JobPosition VARCHAR(255) NULL,
  CompanyName VARCHAR(255) NULL,
  Address VARCHAR(255) NULL,
  Address2 VARCHAR(255) NULL,
  Address3 VARCHAR(255) NULL,
  City VARCHAR(100) NULL,
  PostalCode VARCHAR(20) NULL,
  Country VARCHAR(10) NULL,
  CountryID INT NULL,
  DeliveryCompanyName VARCHAR(255) NULL,
  DeliveryPhoneNumber VARCHAR(50) NULL,
  DeliveryContactPerson VARCHAR(255) NULL,
  DeliveryAddress VARCHAR(255) NULL,
  DeliveryAddress2 VARCHAR(255) NULL,
  DeliveryAddress3 VARCHAR(255) NULL,
  DeliveryCity VARCHAR(100) NULL,
  DeliveryPostalCode VARCHAR(20) NULL,
  DeliveryCountry VARCHAR(10) NULL,
  DeliveryCountryID INT NULL,
  DeliveryEmail VARCHAR(255) NULL,
  DeliveryInstructions VARCHAR(1000) NULL,
  Department VARCHAR(255) NULL,
  Comment VARCHAR(1000) NULL,
  ImageName VARCHAR(255) NULL,
  UserType VARCHAR(10) NULL,
  FirstLogin BOOLEAN NOT NULL DEFAULT 0,
  VAT VARCHAR(50) NULL,
  PaymentByInvoice BOOLEAN NULL,
  PaymentByCard BOOLEAN NULL,
  LanguageID INT NOT NULL DEFAULT 0,
  CurrencyID INT NOT NULL DEFAULT 0,
  isDeleted BOOLEAN NOT NULL DEFAULT 0,
  isSameAsInvoiceAddress BOOLEAN NULL,
  isTermsAndPolicyAccepted BOOLEAN NOT NULL DEFAULT 0,
  IsRequireUsersApproved BOOLEAN NULL,
  SupplierID INT NULL,
  UndersupplierID INT NULL,
  DistributorUserID INT NULL,
  EANNumber VARCHAR(50) NULL,
  RewardPoints DECIMAL(18,4) NULL,
  FirstName VARCHAR(255) NULL,
  LastName VARCHAR(255) NULL,
  PanNumber VARCHAR(50) NULL,
  WorkSite VARCHAR(255) NULL,
  PanImageName VARCHAR(255) NULL,
  GSTImageName VARCHAR(255) NULL,
  ROCImageName VARCHAR(255) NULL,
  KYCStatus BOOLEAN NULL,
  Salutation VARCHAR(50) NULL,
  UserCreatedDate DATETIME NULL,
  LastActivityDate DATETIME NULL
);

-- Suppliers, undersuppliers, supplier reviews, logistics vendors, warehouses, inquiries and claims.

CREATE TABLE Suppliers (
  SupplierID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  ContactName VARCHAR(100) NULL,
  Email VARCHAR(100) NULL,
  PhoneNumber VARCHAR(100) NULL,
  MobileNumber VARCHAR(100) NULL,
  CurrencyID INT NULL,
  Address VARCHAR(500) NULL,
  City VARCHAR(100) NULL,
  PostalCode VARCHAR(100) NULL,
  Country VARCHAR(2) NULL,
  QualityLevel INT NULL,
  WebsiteURL VARCHAR(100) NULL,
  ParentSupplierID INT NULL,
  CreatedByCustomerID INT NULL,
  IsDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE Customers_Suppliers (
  CustomerID INT NOT NULL,
  SupplierID INT NOT NULL,
  PRIMARY KEY (CustomerID, SupplierID)
);

CREATE TABLE Undersuppliers (
  UndersupplierID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NULL,
  SupplierID INT NULL,
  Name VARCHAR(150) NULL,
  ContactName VARCHAR(100) NULL,
  Email VARCHAR(100) NULL,
  PhoneNumber VARCHAR(100) NULL,
  MobileNumber VARCHAR(100) NULL,
  Address VARCHAR(500) NULL,
  City VARCHAR(100) NULL,
  PostalCode VARCHAR(100) NULL,
  Country VARCHAR(2) NULL,
  WebsiteURL VARCHAR(100) NULL,
  QualityLevel INT NULL,
  IsDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE SupplierReviews (
  SupplierReviewID INT AUTO_INCREMENT PRIMARY KEY,
  SupplierID INT NOT NULL,
  UserID INT NOT NULL,
  `Rank` INT NULL,
  Title VARCHAR(100) NULL,
  Comment LONGTEXT NULL,
  ReviewDate DATETIME NOT NULL,
  IsDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE LogisticsVendors (
  LogisticsVendorID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NOT NULL,
  Address VARCHAR(500) NULL,
  City VARCHAR(100) NULL,
  PostalCode VARCHAR(100) NULL,
  Country VARCHAR(100) NULL,
  ContactPerson VARCHAR(255) NULL,
  Email VARCHAR(255) NULL,
  PhoneNumber VARCHAR(100) NULL,
  CustomerID INT NULL,
  HandlingPricePerOrderItem DECIMAL(18,4) NULL,
  MinimumHandlingPricePerSuborder DECIMAL(18,4) NULL,
  HandlingCurrencyID INT NULL,
  IsDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE Warehouses (
  WarehouseID INT AUTO_INCREMENT PRIMARY KEY,
  LogisticsVendorID INT NOT NULL,
  Name VARCHAR(255) NOT NULL,
  Address VARCHAR(500) NULL,
  City VARCHAR(100) NULL,
  PostalCode VARCHAR(100) NULL,
  Country VARCHAR(100) NULL,
  ContactPerson VARCHAR(255) NULL,
  Email VARCHAR(255) NULL,
  PhoneNumber VARCHAR(100) NULL,
  HandlingPricePerOrderItem DECIMAL(18,4) NULL,
  MinimumHandlingPricePerSuborder DECIMAL(18,4) NULL,
  HandlingCurrencyID INT NULL,
  WarehousePackingCost DECIMAL(18,4) NULL,
  IsDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE InquiryStatuses (
  InquiryStatusID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(50) NOT NULL
);

CREATE TABLE Inquiries (
  InquiryID INT AUTO_INCREMENT PRIMARY KEY,
  InquiryStatusID INT NOT NULL DEFAULT 1,
  UserID INT NULL,
  ProductID INT NULL,
  ProductIdManual VARCHAR(100) NULL,
  ProductName VARCHAR(255) NULL,
  CustomerID INT NULL,
  CompanyName VARCHAR(100) NULL,
  Email VARCHAR(100) NULL,
  ProductDescription LONGTEXT NULL,
  Quantity INT NULL,
  Color VARCHAR(255) NULL,
  Logo VARCHAR(255) NULL,
  DeliveryDate DATETIME NULL,
  TargetPrice VARCHAR(100) NULL,
  Comment LONGTEXT NULL,
  isImportant BOOLEAN NOT NULL DEFAULT 0,
  InquiryDate DATETIME NOT NULL,
  isUnreadLink BOOLEAN NOT NULL DEFAULT 1,
  isUnreadWebshop BOOLEAN NOT NULL DEFAULT 1,
  IsDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE InquiryFiles (
  InquiryFileID INT AUTO_INCREMENT PRIMARY KEY,
  InquiryID INT NOT NULL,
  FileName VARCHAR(100) NOT NULL
);

CREATE TABLE ClaimTypes (
  ClaimTypeID INT AUTO_INCREMENT PRIMARY KEY
);

CREATE TABLE ClaimTypeTranslations (
  ClaimTypeID INT NOT NULL,
  LanguageID INT NOT NULL,
  Name VARCHAR(255) NOT NULL,
  PRIMARY KEY (ClaimTypeID, LanguageID)
);

CREATE TABLE Claims (
  ClaimID INT AUTO_INCREMENT PRIMARY KEY,
  SenderID INT NOT NULL,
  ReceiverID INT NOT NULL,
  CustomerID INT NULL,
  SenderType VARCHAR(50) NULL,
  ReceiverType VARCHAR(50) NULL,
  SendingTime DATETIME NULL,
  ImportantForSender BOOLEAN NOT NULL DEFAULT 0,
  ImportantForReceiver BOOLEAN NOT NULL DEFAULT 0,
  Drafts BOOLEAN NOT NULL DEFAULT 0,
  TrashForSender BOOLEAN NOT NULL DEFAULT 0,
  TrashForReceiver BOOLEAN NOT NULL DEFAULT 0,
  isDeleted BOOLEAN NOT NULL DEFAULT 0,
  Locked BOOLEAN NOT NULL DEFAULT 0,
  LockedByAdminID INT NULL,
  OrderNo VARCHAR(50) NULL,
  DeliveryDate DATETIME NULL,
  QuantityOfWholeShipment DOUBLE NULL,
  QuantityOfDefectGoods DOUBLE NULL,
  Compensation VARCHAR(50) NULL,
  Complainment VARCHAR(500) NULL,
  ApprovarPictureName VARCHAR(100) NULL,
  RelatedToClaimID INT NULL,
  Status VARCHAR(50) NOT NULL DEFAULT 'NEW',
  ClaimTypeID INT NULL,
  DiscountPercentage DOUBLE NULL,
  ClaimDescription VARCHAR(500) NULL,
  isUnreadLink BOOLEAN NOT NULL DEFAULT 1,
  isUnreadWebshop BOOLEAN NOT NULL DEFAULT 1
);

CREATE TABLE ClaimFiles (
  ClaimFileID INT AUTO_INCREMENT PRIMARY KEY,
  ClaimID INT NOT NULL,
  FileName VARCHAR(100) NOT NULL
);

CREATE TABLE Currencies (
  CurrencyID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(10) NOT NULL,
  Name VARCHAR(20) NOT NULL,
  Symbol VARCHAR(3) NOT NULL,
  Position INT NOT NULL DEFAULT 0,
  ParentCurrencyID INT NULL,
  IsDefault BOOLEAN NOT NULL DEFAULT 0
);

-- Price settings: additional and governmental costs, logos, print prices, profits, commissions, fees, handling costs.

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

-- how a print price's handling cost is counted, e.g. PerOrder
CREATE TABLE HandlingCostTypes (
  HandlingCostTypeID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(50) NOT NULL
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

-- end of the price settings' tables

-- Reference data and site content: currencies, exchange rates, countries, VAT, translations,
-- themes, social medias, footer links, billboard ads, folders, object change history, news subscriptions,
-- product units, brands, additional cost types, supplier print techniques.

CREATE TABLE Customers_Currencies (
  CustomerID INT NOT NULL,
  CurrencyID INT NOT NULL,
  Position INT NOT NULL,
  IsDefault BOOLEAN NOT NULL DEFAULT 0,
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
  CustomerID INT NOT NULL,
  Name VARCHAR(100) NOT NULL,
  UNIQUE KEY (CustomerID, Name)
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
  isDeleted BOOLEAN NOT NULL DEFAULT 0,
  isPalette BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE Brands (
  BrandId INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NOT NULL,
  Description LONGTEXT NULL,
  IsActive BOOLEAN NOT NULL DEFAULT 1,
  ImageName VARCHAR(255) NULL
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

-- Categories, bulk category operations and campaigns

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
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  LastUpdatedBy INT NULL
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
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  OrderItemID INT NULL
);

CREATE TABLE ProductFutureStocks (
  FutureStockID INT AUTO_INCREMENT PRIMARY KEY,
  ProductID INT NOT NULL,
  Value INT NULL,
  Date DATETIME NULL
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

CREATE TABLE Products_ProductTags (
  ProductID INT NOT NULL,
  ProductTagID INT NOT NULL,
  PRIMARY KEY (ProductID, ProductTagID)
);

-- Product attributes: sizes, colours, properties, tags, roles, groups, batches, blocks, likes, reviews.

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
) AUTO_INCREMENT = 3;

CREATE TABLE ProductTags (
  ProductTagID INT AUTO_INCREMENT PRIMARY KEY,
  ProductTagsGroupID INT NOT NULL,
  SortOrder INT NOT NULL DEFAULT 0
) AUTO_INCREMENT = 3;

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

-- Orders and the payment pages: orders, suborders, order items and what hangs on them.
CREATE TABLE OrderStatuses (
  OrderStatusID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(50) NOT NULL
);

CREATE TABLE PaymentAuthorizationStatuses (
  PaymentAuthorizationStatusID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(50) NOT NULL,
  Name VARCHAR(255) NULL
);

CREATE TABLE Orders (
  OrderID INT AUTO_INCREMENT PRIMARY KEY,
  OrderCreationDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  OrderIdManual VARCHAR(50) NULL,
  OrderStatusID INT NOT NULL DEFAULT 1,
  OrderStatusDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PaymentAuthorizationStatusID INT NULL,
  CustomerID INT NOT NULL,
  UserID INT NULL,
  Purchaseorderno VARCHAR(100) NULL,
  UserDepartment VARCHAR(255) NULL,
  UserCompanyName VARCHAR(255) NULL,
  InvoiceRecipient VARCHAR(255) NULL,
  InvoiceAddress VARCHAR(255) NULL,
  InvoiceAddress2 VARCHAR(255) NULL,
  InvoiceAddress3 VARCHAR(255) NULL,
  InvoiceCity VARCHAR(100) NULL,
  InvoicePostalCode VARCHAR(20) NULL,
  InvoiceCountry VARCHAR(10) NULL,
  InvoicePhoneNumber VARCHAR(50) NULL,
  InvoiceRecipientEmail VARCHAR(255) NULL,
  PhoneNumber VARCHAR(50) NULL,
  Email VARCHAR(255) NULL,
  DeliveryRecipient VARCHAR(255) NULL,
  DeliveryAddress VARCHAR(255) NULL,
  DeliveryAddress2 VARCHAR(255) NULL,
  DeliveryAddress3 VARCHAR(255) NULL,
  DeliveryCity VARCHAR(100) NULL,
  DeliveryPostalCode VARCHAR(20) NULL,
  DeliveryCountry VARCHAR(10) NULL,
  DeliveryCompanyName VARCHAR(255) NULL,
  DeliveryPhoneNumber VARCHAR(50) NULL,
  DeliveryEmail VARCHAR(255) NULL,
  DeliveryInstructions VARCHAR(1000) NULL,
  DeliveryAddressType VARCHAR(50) NULL,
  VAT VARCHAR(50) NULL,
  EANNumber VARCHAR(50) NULL,
  Comment VARCHAR(1000) NULL,
  PackingType VARCHAR(50) NULL,
  PaymentTypeID INT NULL,
  isPaymentReceived BOOLEAN NULL,
  PaymentTermID INT NULL,
  OrderAmount DECIMAL(18,4) NULL,
  AdjustedAmount DECIMAL(18,4) NULL,
  RemainingCapturableAmount DECIMAL(18,4) NULL,
  CurrencyID INT NULL,
  VATPercentage DOUBLE NULL,
  LanguageCode VARCHAR(10) NULL,
  InternalNote LONGTEXT NULL,
  AuthorisationErrorMessage LONGTEXT NULL,
  OrderFileName VARCHAR(255) NULL,
  ePayTxnID VARCHAR(100) NULL,
  ePayOrderID VARCHAR(100) NULL,
  ePayAmmount INT NULL,
  ePayCurrency INT NULL,
  ePayDate VARCHAR(20) NULL,
  ePayTime VARCHAR(20) NULL,
  ePayTxnFee INT NULL,
  ePayPaymentType INT NULL,
  ePayCardNo VARCHAR(50) NULL,
  ePayFraud INT NULL,
  ePayPayerCountry VARCHAR(10) NULL,
  ePayIssuerCountry VARCHAR(10) NULL,
  ePayHash VARCHAR(100) NULL,
  LN31ID INT NULL,
  LastUpdateDate DATETIME NULL,
  LastUpdatedByUserID INT NULL,
  UserBudgetID INT NULL,
  UserBudgetAmount DECIMAL(18,4) NULL,
  isAuthorized BOOLEAN NOT NULL DEFAULT 0,
  isDeleted BOOLEAN NOT NULL DEFAULT 0,
  isInternalOrder BOOLEAN NOT NULL DEFAULT 0
);

-- the payment terms an order can be placed on
CREATE TABLE PaymentTerms (
  PaymentTermID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NOT NULL
);

CREATE TABLE Suborders (
  SuborderID INT AUTO_INCREMENT PRIMARY KEY,
  OrderID INT NOT NULL,
  SuborderNumber VARCHAR(50) NULL,
  SupplierID INT NULL,
  DeliveryDate DATETIME NULL,
  TransportationCost DECIMAL(18,4) NULL,
  TransportationBasicCost DECIMAL(18,4) NULL,
  TransportationHandlingCost DECIMAL(18,4) NULL,
  TransportationOriginalHandlingCost DECIMAL(18,4) NULL,
  TransportationOrganisation VARCHAR(255) NULL,
  WarehouseID INT NULL,
  IsPickupatWarehouse BOOLEAN NULL
);

CREATE TABLE OrderItems (
  OrderItemID INT AUTO_INCREMENT PRIMARY KEY,
  OrderID INT NOT NULL,
  SuborderID INT NULL,
  OrderItemCreationDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  OrderItemIdManual VARCHAR(50) NULL,
  ProductID INT NOT NULL,
  ProductionLineID INT NOT NULL,
  ProductionLinePriceID INT NULL,
  Quantity INT NOT NULL,
  ProductColorID INT NULL,
  ProductSizeID INT NULL,
  DiscountPercentage DOUBLE NULL,
  TransportationCost DECIMAL(18,4) NULL,
  TransportationHandlingCost DECIMAL(18,4) NULL,
  UpdatedTransportationCost DECIMAL(18,4) NULL,
  AdditionalTransporationCost DECIMAL(18,4) NULL,
  ShippingFee DECIMAL(18,4) NULL,
  OrderitemCustomFee DECIMAL(18,4) NULL,
  AdjustedProductPrice DECIMAL(18,4) NULL,
  AdjustedCostPrice DECIMAL(18,4) NULL,
  Comment VARCHAR(1000) NULL,
  InternalNote LONGTEXT NULL,
  LogoGUID VARCHAR(50) NULL,
  isEmailLogolater BOOLEAN NULL,
  isExpressOrder BOOLEAN NOT NULL DEFAULT 0,
  isTransportationFree BOOLEAN NOT NULL DEFAULT 0,
  isTransportationHandlingCostFree BOOLEAN NOT NULL DEFAULT 0,
  isTransportationCalculated BOOLEAN NOT NULL DEFAULT 0,
  UserResponse BOOLEAN NULL,
  isPlacedBelowMPQ BOOLEAN NOT NULL DEFAULT 0,
  MPQNotificationSent BOOLEAN NULL,
  TransportationServiceType VARCHAR(100) NULL,
  TransportationOrganisation VARCHAR(255) NULL,
  ShippingCompany VARCHAR(100) NULL,
  TrackingNumber VARCHAR(100) NULL,
  ShippingMethod VARCHAR(100) NULL,
  IsPickupatWarehouse BOOLEAN NULL,
  IsShipmentInvoice BOOLEAN NULL,
  EstimatedArrivalDate DATETIME NULL,
  OrderitemUpdateDate DATETIME NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0,
  isSampleWithLogo BOOLEAN NOT NULL DEFAULT 0,
  isSampleWithoutLogo BOOLEAN NOT NULL DEFAULT 0
);

-- what an order item carries: its chosen product options, additional and governmental costs, its logos and their colours
CREATE TABLE OrderItems_ProductOptions (
  OrderItemID INT NOT NULL,
  ProductPropertyID INT NOT NULL,
  ProductOptionID INT NOT NULL,
  PRIMARY KEY (OrderItemID, ProductOptionID)
);

CREATE TABLE OrderItems_ProductAdditionalCosts (
  OrderItemID INT NOT NULL,
  ProductAdditionalCostID INT NOT NULL,
  ProductAdditionalCostOptionID INT NULL,
  ProductAdditionalCostTypeID INT NOT NULL,
  Price DECIMAL(18,4) NULL,
  OptionPrice DECIMAL(18,4) NULL
);

CREATE TABLE OrderItems_ProductGovernmentalCosts (
  OrderItemID INT NOT NULL,
  ProductGovernmentalCostID INT NOT NULL,
  ProductAdditionalCostTypeID INT NOT NULL,
  Price DECIMAL(18,4) NOT NULL,
  PRIMARY KEY (OrderItemID, ProductGovernmentalCostID)
);

CREATE TABLE OrderLogos (
  OrderLogoID INT AUTO_INCREMENT PRIMARY KEY,
  OrderItemID INT NOT NULL,
  LogoTypeID INT NOT NULL,
  NumberOfColors INT NOT NULL DEFAULT 0,
  LogoPositionID INT NULL,
  LogoMaxAreaID INT NULL,
  FileName VARCHAR(255) NULL,
  LogoPositionComment LONGTEXT NULL,
  Comment LONGTEXT NULL,
  isEmailLogoLater BOOLEAN NOT NULL DEFAULT 0,
  UID VARCHAR(36) NULL
);

CREATE TABLE OrderLogoColors (
  OrderLogoColorID INT AUTO_INCREMENT PRIMARY KEY,
  OrderLogoID INT NOT NULL,
  Color VARCHAR(100) NOT NULL
);

CREATE TABLE ProductionLines (
  ProductionLineID INT AUTO_INCREMENT PRIMARY KEY,
  ProductID INT NOT NULL,
  ProductionDate DATETIME NOT NULL,
  DeliveryDate DATETIME NOT NULL,
  ProductionLineCreationDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  DiscountPercentage DOUBLE NULL,
  isLocked BOOLEAN NOT NULL DEFAULT 0,
  isDeleted BOOLEAN NOT NULL DEFAULT 0,
  isProductionStarted BOOLEAN NOT NULL DEFAULT 0,
  ProductionStartedDate DATETIME NULL,
  ProductionStartedNote LONGTEXT NULL,
  isProductionCompleted BOOLEAN NOT NULL DEFAULT 0,
  ProductionCompletedDate DATETIME NULL,
  ProductionCompletedNote LONGTEXT NULL,
  InternalNote LONGTEXT NULL,
  DeliveryNotificationMessage LONGTEXT NULL,
  DonotAllowJoinOrders BOOLEAN NULL,
  LastUpdateDate DATETIME NULL,
  LastUpdatedByUserID INT NULL
);

CREATE TABLE OrderItemFiles (
  OrderItemFileID INT AUTO_INCREMENT PRIMARY KEY,
  OrderItemID INT NOT NULL,
  FileTypeID INT NOT NULL,
  FileTitle VARCHAR(255) NULL,
  FileName VARCHAR(255) NOT NULL
);

CREATE TABLE FileTypes (
  FileTypeID INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL
);

CREATE TABLE OrderItemStates (
  OrderItemStateID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(50) NOT NULL,
  Name VARCHAR(255) NULL,
  isAutomatic BOOLEAN NOT NULL DEFAULT 0,
  isDeleted BOOLEAN NOT NULL DEFAULT 0
);

-- the roles an order item state is shown to; a state with none is shown to every role
CREATE TABLE OrderItemStateRoles (
  OrderItemStateID INT NOT NULL,
  RoleCode VARCHAR(256) NOT NULL,
  PRIMARY KEY (OrderItemStateID, RoleCode)
);

CREATE TABLE OrderItems_OrderItemStates (
  OrderItemID INT NOT NULL,
  OrderItemStateID INT NOT NULL,
  Properties LONGTEXT NULL,
  StartTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  UpdateTime DATETIME NULL,
  EndTime DATETIME NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0,
  PRIMARY KEY (OrderItemID, OrderItemStateID)
);

CREATE TABLE UserBudgets (
  UserBudgetID INT AUTO_INCREMENT PRIMARY KEY,
  UserID INT NOT NULL,
  ValidFrom DATETIME NOT NULL,
  ValidTo DATETIME NOT NULL,
  isEnabled BOOLEAN NOT NULL DEFAULT 1,
  CurrencyID INT NOT NULL,
  AmountTotal DECIMAL(18,4) NOT NULL,
  AmountLeft DECIMAL(18,4) NOT NULL
);

CREATE TABLE OrderNotifications (
  OrderNotificationID INT AUTO_INCREMENT PRIMARY KEY,
  SuborderID INT NOT NULL,
  NotificationMessage LONGTEXT NULL,
  NotificationSentUTC DATETIME NOT NULL DEFAULT UTC_TIMESTAMP
);

CREATE TABLE OrderDesigns (
  OrderDesignID INT AUTO_INCREMENT PRIMARY KEY,
  UserID INT NULL,
  CustomerID INT NULL,
  CompanyName VARCHAR(255) NULL,
  UserName VARCHAR(255) NULL,
  Email VARCHAR(255) NULL,
  ProductName VARCHAR(255) NULL,
  ArtNo VARCHAR(100) NULL,
  ProductDescription LONGTEXT NULL,
  LogoPosition VARCHAR(255) NULL
);

CREATE TABLE OrderDesignFiles (
  OrderDesignFileID INT AUTO_INCREMENT PRIMARY KEY,
  OrderDesignID INT NOT NULL,
  FileName VARCHAR(255) NOT NULL
);

CREATE TABLE Invoices (
  InvoiceID INT AUTO_INCREMENT PRIMARY KEY,
  OrderID INT NOT NULL,
  SubOrderID INT NULL,
  OrderItemID INT NULL,
  InvoiceType VARCHAR(50) NOT NULL,
  InvoiceNumber VARCHAR(100) NULL,
  InvoiceData LONGTEXT NULL,
  CurrentINVDetails LONGTEXT NULL,
  isShipmentInvoice BOOLEAN NULL,
  DispatchDate DATETIME NULL,
  CreationDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  InvoiceTypeID INT NULL,
  isSentToUser BOOLEAN NULL
);

-- Customers, users, admin users, roles and sign-in

CREATE TABLE UsersDeliveryAddresses (
  UsersDeliveryAddressID INT AUTO_INCREMENT PRIMARY KEY,
  UserID INT NOT NULL,
  DeliveryCompanyName VARCHAR(255) NULL,
  DeliveryContactPerson VARCHAR(255) NULL,
  DeliveryAddress VARCHAR(255) NULL,
  DeliveryAddress2 VARCHAR(255) NULL,
  DeliveryAddress3 VARCHAR(255) NULL,
  DeliveryCity VARCHAR(100) NULL,
  DeliveryPostalCode VARCHAR(20) NULL,
  DeliveryCountry VARCHAR(10) NULL,
  DeliveryCountryID INT NULL,
  DeliveryPhoneNumber VARCHAR(50) NULL,
  DeliveryEmail VARCHAR(255) NULL,
  DeliveryInstructions VARCHAR(1000) NULL,
  isDefaultAddress BOOLEAN NOT NULL DEFAULT 0,
  isAdditionalAddress BOOLEAN NOT NULL DEFAULT 1
);

CREATE TABLE UserTokens (
  UserID INT NOT NULL,
  CustomerID INT NULL,
  Token VARCHAR(500) NOT NULL,
  TokenGeneratedTime VARCHAR(50) NULL,
  TokenExpiryInSeconds INT NULL
);

CREATE TABLE Roles (
  RoleID INT AUTO_INCREMENT PRIMARY KEY,
  RoleName VARCHAR(256) NOT NULL,
  LoweredRoleName VARCHAR(256) NOT NULL,
  Description VARCHAR(256) NULL,
  Code VARCHAR(256) NULL,
  Type VARCHAR(50) NULL
);

CREATE TABLE UsersInRoles (
  UserID INT NOT NULL,
  RoleID INT NOT NULL,
  PRIMARY KEY (UserID, RoleID)
);

CREATE TABLE AdminUsers (
  AdminUserID INT AUTO_INCREMENT PRIMARY KEY,
  Password VARCHAR(255) NULL,
  UserGuid CHAR(36) NULL,
  Name VARCHAR(255) NULL,
  JobPosition VARCHAR(255) NULL,
  EmployeeID VARCHAR(50) NULL,
  PhoneNumber VARCHAR(50) NULL,
  Email VARCHAR(255) NULL,
  VAT VARCHAR(50) NULL,
  StoreName VARCHAR(255) NULL,
  Address VARCHAR(255) NULL,
  City VARCHAR(100) NULL,
  PostalCode VARCHAR(20) NULL,
  Country VARCHAR(10) NULL,
  ImageName VARCHAR(255) NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE AdminUsersInRoles (
  AdminUserID INT NOT NULL,
  RoleID INT NOT NULL,
  PRIMARY KEY (AdminUserID, RoleID)
);

CREATE TABLE UserLogos (
  LogoID INT AUTO_INCREMENT PRIMARY KEY,
  UserID INT NOT NULL,
  FileName VARCHAR(255) NOT NULL,
  UploadDate DATETIME NOT NULL
);

CREATE TABLE EmailOTPs (
  EmailOTPID INT AUTO_INCREMENT PRIMARY KEY,
  Email VARCHAR(255) NOT NULL,
  OTP INT NOT NULL,
  UserId INT NULL,
  UserName VARCHAR(255) NULL,
  CreatedOn DATETIME NOT NULL
);

CREATE TABLE CustomerThemes (
  ThemeID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NOT NULL,
  Name VARCHAR(100) NULL,
  Main VARCHAR(50) NULL,
  Lable VARCHAR(50) NULL,
  Alert VARCHAR(50) NULL,
  ButtonHover VARCHAR(50) NULL
);

CREATE TABLE CustomerUserGuides (
  CustomerID INT NOT NULL,
  LanguageID INT NOT NULL,
  FileName VARCHAR(255) NOT NULL,
  PRIMARY KEY (CustomerID, LanguageID)
);

CREATE TABLE Customers_SocialMedias (
  CustomerID INT NOT NULL,
  SocialMediaID INT NOT NULL,
  PRIMARY KEY (CustomerID, SocialMediaID)
);

CREATE TABLE WebshopMenus (
  Code VARCHAR(50) PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  URL VARCHAR(255) NOT NULL
);

-- end of the customers area's tables

-- Minimal copies of other areas' tables that the customers area's procedures read (the integrator joins their columns)

-- end of the price settings' tables

-- Reference data and site content: currencies, exchange rates, countries, VAT, translations,
-- themes, social medias, footer links, billboard ads, folders, object change history, news subscriptions,
-- product units, brands, additional cost types, supplier print techniques.

-- Shopping cart, cart prices and transport costs

CREATE TABLE TransportationOrganisations (
  TransportationOrganisationID INT AUTO_INCREMENT PRIMARY KEY,
  Title VARCHAR(100) NOT NULL
);

CREATE TABLE TransportationPriceLists (
  PriceListID INT AUTO_INCREMENT PRIMARY KEY,
  TransportationOrganisationID INT NOT NULL,
  ValidFrom DATETIME NOT NULL,
  ValidThru DATETIME NOT NULL
);

CREATE TABLE TransportationShipmentTypes (
  ShipmentTypeID INT AUTO_INCREMENT PRIMARY KEY,
  Title VARCHAR(100) NOT NULL
);

CREATE TABLE TransportationShipmentServiceTypes (
  ShipmentServiceTypeID INT AUTO_INCREMENT PRIMARY KEY,
  Title VARCHAR(100) NOT NULL
);

-- prices in DKK from one country or region to another: by interval (up to Mass kg) or per kilo
CREATE TABLE TransportationPriceDetails (
  PriceMatrixDetailID INT AUTO_INCREMENT PRIMARY KEY,
  PriceListID INT NOT NULL,
  SendingFrom INT NOT NULL,
  SendingTo INT NOT NULL,
  ShipmentServiceTypeID INT NOT NULL,
  ShipmentTypeID INT NOT NULL DEFAULT 0,
  CalculationType VARCHAR(20) NOT NULL,
  Mass DECIMAL(18,4) NOT NULL,
  Price DECIMAL(18,4) NOT NULL,
  ExtendedAreaSurcharge BOOLEAN NOT NULL DEFAULT 0
);

-- DSV zones: type 1 X trade, 2 export/import, 3 parcel
CREATE TABLE TransportationZones (
  TransportationZoneID INT AUTO_INCREMENT PRIMARY KEY,
  PriceListID INT NOT NULL,
  TransportationZoneTypeID INT NOT NULL,
  CountryRegionID INT NOT NULL,
  ExportZone INT NULL,
  ImportZone INT NULL
);

CREATE TABLE TransportationRates (
  TransportationRateID INT AUTO_INCREMENT PRIMARY KEY,
  PriceListID INT NOT NULL,
  ShipmentServiceTypeID INT NOT NULL,
  Zone INT NOT NULL,
  Mass DECIMAL(18,4) NOT NULL,
  Rate DECIMAL(18,4) NOT NULL,
  CurrencyID INT NOT NULL
);

CREATE TABLE TransportationHubs (
  CustomerID INT PRIMARY KEY,
  TransportationHubAddress VARCHAR(255) NULL,
  TransportationHubCity VARCHAR(100) NULL,
  TransportationHubPostalCode VARCHAR(50) NULL,
  TransportationHubCountry VARCHAR(10) NULL,
  TransportationHubContactPerson VARCHAR(255) NULL,
  TransportationHubEmail VARCHAR(255) NULL,
  TransportationHubPhoneNumber VARCHAR(100) NULL,
  TransportationHubCompanyName VARCHAR(255) NULL,
  TransportationHubAverageCustomFeePercentage DOUBLE NULL
);

CREATE TABLE TransportationHubCountries (
  CustomerID INT NOT NULL,
  CountryID INT NOT NULL,
  isOrigin BOOLEAN NOT NULL,
  PRIMARY KEY (CustomerID, CountryID, isOrigin)
);

CREATE TABLE TransportationHandlingCosts (
  TransportationHandlingCostID INT AUTO_INCREMENT PRIMARY KEY,
  CostPerCartonDKK DECIMAL(18,4) NOT NULL,
  CostPerUnitDKK DECIMAL(18,4) NOT NULL,
  MinimumCostDKK DECIMAL(18,4) NOT NULL,
  ValidFrom DATETIME NOT NULL,
  ValidTo DATETIME NOT NULL
);

CREATE TABLE ShippingMethods (
  ShippingID INT AUTO_INCREMENT PRIMARY KEY,
  ShippingName VARCHAR(100) NOT NULL,
  IsDeleted BOOLEAN NOT NULL DEFAULT 0
);

-- a cart of a user (or of a browser before sign-in) on a web shop
CREATE TABLE ShoppingCarts (
  ShoppingCartID INT AUTO_INCREMENT PRIMARY KEY,
  CustomerID INT NOT NULL,
  UserID INT NULL,
  UserBrowserID VARCHAR(100) NULL
);

CREATE TABLE ShoppingCartItems (
  ShoppingCartItemID INT AUTO_INCREMENT PRIMARY KEY,
  ShoppingCartID INT NOT NULL,
  ProductID INT NOT NULL,
  ProductionLineID INT NULL,
  DeliveryDate DATETIME NOT NULL,
  OrderedQuantity INT NOT NULL,
  ProductColorID INT NULL,
  isExpressOrder BOOLEAN NOT NULL DEFAULT 0,
  isSampleWithoutLogo BOOLEAN NOT NULL DEFAULT 0,
  isSampleWithLogo BOOLEAN NOT NULL DEFAULT 0,
  isProceedWithoutLogo BOOLEAN NOT NULL DEFAULT 0,
  Comment LONGTEXT NULL,
  isChecked BOOLEAN NOT NULL DEFAULT 1,
  isInitialStepCompleted BOOLEAN NOT NULL DEFAULT 0,
  isDeliveryTimeCompleted BOOLEAN NOT NULL DEFAULT 0,
  isColorStepCompleted BOOLEAN NOT NULL DEFAULT 0,
  isSizesStepCompleted BOOLEAN NOT NULL DEFAULT 0,
  isAdditionalCostsStepCompleted BOOLEAN NOT NULL DEFAULT 0,
  isProductPropertiesStepCompleted BOOLEAN NOT NULL DEFAULT 0,
  isLogosStepCompleted BOOLEAN NOT NULL DEFAULT 0,
  isDeliveryDateCorrected BOOLEAN NOT NULL DEFAULT 0,
  isJoinOrder BOOLEAN NOT NULL DEFAULT 0,
  isDisabled BOOLEAN NOT NULL DEFAULT 0,
  RelatedItemID INT NULL,
  ItemGUID VARCHAR(100) NULL,
  isVisible BOOLEAN NOT NULL DEFAULT 1,
  isDeleted BOOLEAN NOT NULL DEFAULT 0,
  LastUID VARCHAR(36) NULL,
  LastUpdateDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE ShoppingCartItemLogos (
  ShoppingCartItemLogoID INT AUTO_INCREMENT PRIMARY KEY,
  ShoppingCartItemID INT NOT NULL,
  PrintPriceID INT NOT NULL,
  LogoTypeID INT NULL,
  NumberOfColors INT NULL,
  LogoPositionID INT NULL,
  LogoMaxAreaID INT NULL,
  FileName VARCHAR(255) NULL,
  LogoPositionComment LONGTEXT NULL,
  Comment LONGTEXT NULL,
  isEmailLogoLater BOOLEAN NOT NULL DEFAULT 0,
  LastUID VARCHAR(36) NULL
);

CREATE TABLE ShoppingCartItemLogoColors (
  ShoppingCartItemLogoID INT NOT NULL,
  Color VARCHAR(100) NOT NULL
);

CREATE TABLE ShoppingCartItemAdditionalCosts (
  ShoppingCartItemID INT NOT NULL,
  ProductAdditionalCostID INT NOT NULL,
  ProductAdditionalCostOptionID INT NULL
);

CREATE TABLE ShoppingCartItemProductProperties (
  ShoppingCartItemID INT NOT NULL,
  ProductPropertyID INT NOT NULL,
  ProductOptionID INT NOT NULL
);

CREATE TABLE ShoppingCartItemProductSizes (
  ShoppingCartItemID INT NOT NULL,
  ProductSizeID INT NOT NULL,
  ProductID INT NOT NULL,
  OrderedQuantity INT NOT NULL,
  SelectedDeliveryDate DATETIME NULL
);

-- Warehouse integration: products, purchase orders and sales orders sent to the logistics vendors' warehouses.

CREATE TABLE ProductsToWarehouseDeliveryStatus (
  ProductToWarehouseId INT AUTO_INCREMENT PRIMARY KEY,
  ProductId INT NOT NULL,
  CustomerId INT NOT NULL,
  WarehouseId INT NOT NULL,
  ProductDeliveryStatus INT NOT NULL DEFAULT 1
);

CREATE TABLE WarehouseIntegrationPurchaseOrderQueue (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  DeliveryNoteId INT NOT NULL,
  DeliveryNoteNumber VARCHAR(100) NOT NULL,
  WarehouseDocumentId VARCHAR(100) NULL,
  SupplierOrderNumber VARCHAR(100) NULL,
  CustomerId INT NOT NULL,
  WarehouseId INT NOT NULL,
  State INT NOT NULL,
  FaultResults LONGTEXT NULL,
  PurchaseOrderItemResultQuanties LONGTEXT NULL,
  ProductsProductionToIspMap LONGTEXT NULL
);

CREATE TABLE WarehouseIntegrationSalesOrderQueue (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  DeliveryNoteId INT NOT NULL,
  DeliveryNoteNumber VARCHAR(100) NOT NULL,
  DispatchDate DATETIME NULL,
  WarehouseDocumentId VARCHAR(100) NULL,
  ProformaInvoiceId INT NULL,
  ProformaInvoiceNumber VARCHAR(100) NULL,
  CustomerId INT NOT NULL,
  WarehouseId INT NOT NULL,
  MasterTrackingInfo LONGTEXT NULL,
  State INT NOT NULL,
  FaultResults LONGTEXT NULL,
  SalesOrderItemResultQuanties LONGTEXT NULL
);

CREATE TABLE GeoAreas_Countries (
  AreaId INT NOT NULL,
  CountryID INT NOT NULL,
  PRIMARY KEY (AreaId, CountryID)
);

-- Product catalogue: products, their translations, images, prices, stocks and customer products.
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
  ProductGroupID INT NULL,
  BrandId INT NULL,
  ProductUnitID INT NOT NULL DEFAULT 0,
  CurrencyID INT NOT NULL DEFAULT 0,
  PrintPricesCurrencyID INT NOT NULL DEFAULT 0,
  DeliveryWeeksFrom INT NOT NULL DEFAULT 1,
  DeliveryWeeksTo INT NOT NULL DEFAULT 2,
  MinimumOrder INT NOT NULL DEFAULT 1,
  MinimumProductionOrder INT NOT NULL DEFAULT 1,
  PiecesPerUnit INT NOT NULL DEFAULT 1,
  FixedUnits BOOLEAN NOT NULL DEFAULT 0,
  UnitWeight DOUBLE NOT NULL DEFAULT 0, UnitHeight DOUBLE NULL, UnitWidth DOUBLE NULL, UnitDepth DOUBLE NULL, UnitDiameter DOUBLE NULL,
  UnitsPerCarton INT NULL, CartonWeight DOUBLE NULL, CartonHeight DOUBLE NULL, CartonWidth DOUBLE NULL, CartonDepth DOUBLE NULL,
  UnitsOnPallet INT NULL,
  HSCode VARCHAR(50) NULL,
  BarCode VARCHAR(50) NULL,
  FixedLogoTypeID INT NULL,
  FixedNumberOfColors INT NULL,
  isLogoDisabled BOOLEAN NOT NULL DEFAULT 0,
  WarehouseID INT NULL,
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
  VisibleOnEvraFen BOOLEAN NOT NULL DEFAULT 1,
  DisablePrices BOOLEAN NOT NULL DEFAULT 0,
  isIndexedBySearchEngines BOOLEAN NOT NULL DEFAULT 1,
  isExpressOrderEnabled BOOLEAN NOT NULL DEFAULT 0,
  isTransportationFree BOOLEAN NOT NULL DEFAULT 0,
  DisableTransportationCostCalculation BOOLEAN NOT NULL DEFAULT 0,
  isTransportationHandlingCostFree BOOLEAN NOT NULL DEFAULT 0,
  isVolumeItem BOOLEAN NOT NULL DEFAULT 0,
  DisablePriceDropNotification BOOLEAN NOT NULL DEFAULT 0,
  LinkToVideo VARCHAR(500) NULL,
  StockBalance INT NULL,
  StockBalanceAlert INT NULL,
  OnStockFromDate DATETIME NULL,
  VisibleDate DATETIME NULL,
  DiscontinuedDate DATETIME NULL,
  ProductNewEndDate DATETIME NULL,
  ProductFeaturedEndDate DATETIME NULL,
  ProductHotDealEndDate DATETIME NULL,
  ChristmasGiftEndDate DATETIME NULL,
  ExpressDeliveryEndDate DATETIME NULL,
  NewsEndDate DATETIME NULL,
  SpecialOffersEndDate DATETIME NULL,
  ProductDiscountEndDate DATETIME NULL,
  ProductDiscountPercentage INT NULL,
  CreationDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  LastUpdateDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  UpdateReminderDate DATETIME NULL,
  InspectionFee DECIMAL(18,4) NULL,
  MRP DECIMAL(18,4) NULL,
  CreatedByUserID INT NULL,
  LastUpdatedByUserID INT NULL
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

CREATE TABLE Products_ProductAdditionalCosts (
  ProductAdditionalCostID INT NOT NULL,
  ProductID INT NOT NULL,
  Price DECIMAL(18,4) NOT NULL,
  CurrencyID INT NOT NULL,
  ProductAdditionalCostTypeID INT NOT NULL,
  isOptional BOOLEAN NOT NULL DEFAULT 0,
  PRIMARY KEY (ProductAdditionalCostID, ProductID)
);

CREATE TABLE ProductPriceSupplierProfits (
  ProductPriceSupplierProfitID INT AUTO_INCREMENT PRIMARY KEY,
  ProductPriceID INT NOT NULL,
  CustomerID INT NOT NULL,
  SupplierProfitPercentage DOUBLE NOT NULL
);

CREATE TABLE ProductPriceEvraFenCommissions (
  ProductPriceEvraFenCommissionID INT AUTO_INCREMENT PRIMARY KEY,
  ProductPriceID INT NOT NULL,
  CustomerID INT NOT NULL,
  EvraFenCommissionPercentage DOUBLE NOT NULL
);

CREATE TABLE Products_ProductGovernmentalCosts (
  ProductGovernmentalCostID INT NOT NULL,
  ProductID INT NOT NULL,
  Price DECIMAL(18,4) NULL,
  CurrencyID INT NOT NULL,
  ProductAdditionalCostTypeID INT NOT NULL,
  isOptional BOOLEAN NOT NULL DEFAULT 0,
  PRIMARY KEY (ProductGovernmentalCostID, ProductID)
);

CREATE TABLE Products_ProductAdditionalCostOptions (
  ProductAdditionalCostOptionID INT NOT NULL,
  ProductID INT NOT NULL,
  Price DECIMAL(18,4) NOT NULL,
  PRIMARY KEY (ProductAdditionalCostOptionID, ProductID)
);

CREATE TABLE ProductionLinePrintPrices (
  ProductionLinePrintPriceID INT AUTO_INCREMENT PRIMARY KEY,
  ProductionLinePriceID INT NOT NULL,
  LogoTypeID INT NOT NULL,
  NumberOfColors INT NOT NULL DEFAULT 0,
  LogoPositionID INT NULL,
  LogoMaxAreaID INT NULL,
  isFixedLogo BOOLEAN NOT NULL DEFAULT 0,
  Price DECIMAL(18,4) NOT NULL,
  ScreenChargesCost DECIMAL(18,4) NULL, SetupCost DECIMAL(18,4) NULL, HandlingCost DECIMAL(18,4) NULL, HandlingCostTypeID INT NULL,
  ToolCost DECIMAL(18,4) NULL, IsDefault BOOLEAN NOT NULL DEFAULT 0
);

-- E-mails: the message centre and the log of auto-generated mails.

CREATE TABLE EmailTypes (
  EmailTypeID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(100) NOT NULL
);

CREATE TABLE Emails (
  EmailID INT AUTO_INCREMENT PRIMARY KEY,
  SenderID INT NOT NULL DEFAULT 0,
  ReceiverID INT NOT NULL DEFAULT 0,
  CustomerID INT NULL,
  EmailTypeID INT NOT NULL,
  Subject VARCHAR(255) NULL,
  Body LONGTEXT NULL,
  SendingTime DATETIME NULL,
  SenderType VARCHAR(50) NULL,
  ReceiverType VARCHAR(50) NULL,
  RelatedToEmailID INT NULL,
  OriginalEmailID INT NULL,
  Status VARCHAR(50) NOT NULL DEFAULT 'NEW',
  isImportant BOOLEAN NOT NULL DEFAULT 0,
  isDraft BOOLEAN NOT NULL DEFAULT 0,
  isTrash BOOLEAN NOT NULL DEFAULT 0,
  isDeleted BOOLEAN NOT NULL DEFAULT 0,
  isUnreadLink BOOLEAN NOT NULL DEFAULT 1,
  isUnreadWebshop BOOLEAN NOT NULL DEFAULT 1,
  isUnreadByUser BOOLEAN NOT NULL DEFAULT 1
);

-- Order item states, dispatch, delivery notes and production lines

CREATE TABLE ProductionLinePrices (
  ProductionLinePriceID INT AUTO_INCREMENT PRIMARY KEY,
  ProductionLineID INT NOT NULL,
  MinimumQuantity INT NOT NULL,
  MaximumQuantity INT NOT NULL,
  Price DECIMAL(18,4) NOT NULL,
  isFixedPrice BOOLEAN NOT NULL DEFAULT 0,
  ProductPricePosition INT NULL
);

-- a web shop's own supplier profit, EvraFen commission and customer fee on one price of a production line
CREATE TABLE ProductionLinePriceSupplierProfits (
  ProductionLinePriceSupplierProfitID INT AUTO_INCREMENT PRIMARY KEY,
  ProductionLinePriceID INT NOT NULL,
  CustomerID INT NOT NULL,
  SupplierProfitPercentage DOUBLE NOT NULL
);

CREATE TABLE ProductionLinePriceEvraFenCommissions (
  ProductionLinePriceEvraFenCommissionID INT AUTO_INCREMENT PRIMARY KEY,
  ProductionLinePriceID INT NOT NULL,
  CustomerID INT NOT NULL,
  EvraFenCommissionPercentage DOUBLE NOT NULL
);

CREATE TABLE ProductionLinePriceCustomerFees (
  ProductionLinePriceCustomerFeeID INT AUTO_INCREMENT PRIMARY KEY,
  ProductionLinePriceID INT NOT NULL,
  CustomerID INT NOT NULL,
  CustomerFeePercentage DOUBLE NOT NULL
);

-- production line states: 1 waiting for production, 2 production started, 3 production completed, 4 dispatched
CREATE TABLE ProductionLineStates (
  ProductionLineStateID INT PRIMARY KEY,
  Code VARCHAR(50) NOT NULL
);

CREATE TABLE OrderItemStateOptions (
  OrderItemStateOptionID INT AUTO_INCREMENT PRIMARY KEY,
  OrderItemStateID INT NOT NULL,
  Code VARCHAR(50) NOT NULL,
  isDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE UPSExceptions (
  UPSExceptionID INT AUTO_INCREMENT PRIMARY KEY,
  UpsRateORShipping VARCHAR(100) NULL,
  OrderRequest LONGTEXT NULL,
  UPSAPIRequest LONGTEXT NULL,
  UPSAPIResponse LONGTEXT NULL,
  ExceptionMessage LONGTEXT NULL,
  CreationDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- shipments booked with UPS and DHL, with their labels
CREATE TABLE UPSShipmentTrackings (
  UPSShipmentTrackingID INT AUTO_INCREMENT PRIMARY KEY,
  TransactionIdentifier VARCHAR(100) NULL,
  OrderID INT NULL,
  TransStatus VARCHAR(50) NULL,
  TransportationCharge DECIMAL(18,4) NULL,
  CurrencyIdFromUPS INT NULL,
  UserCurrencyId INT NULL,
  RatedPackageWeight VARCHAR(50) NULL,
  JsonShipmentsResponse LONGTEXT NULL,
  LabelImageFormat VARCHAR(50) NULL,
  GraphicImage VARCHAR(1000) NULL,
  OrderNumber VARCHAR(50) NULL,
  SuborderNumber VARCHAR(50) NULL,
  CreationDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Invoices, credit notes and reports: the types of invoice and the prefix of their numbers.
CREATE TABLE InvoiceTypes (
  InvoiceTypeID INT AUTO_INCREMENT PRIMARY KEY,
  Code VARCHAR(50) NOT NULL,
  NumberPrefix VARCHAR(10) NOT NULL
);
