-- Reference rows that the jobs need and that no route creates.

INSERT INTO Languages (LanguageID, Name, Code, ImageName, isDeleted, IsDefault) VALUES
  (1, 'English', 'en', 'en.png', 0, 1),
  (2, 'Dansk', 'da', 'da.png', 0, 0);

INSERT INTO PaymentTypes (PaymentTypeID, Code) VALUES
  (1, 'CreditCard'), (2, 'PayPal'), (3, 'Invoice');

INSERT INTO PaymentTypeTranslations (PaymentTypeID, LanguageID, Name) VALUES
  (1, 1, 'Credit card'), (2, 1, 'PayPal'), (3, 1, 'Invoice'),
  (1, 2, 'Betalingskort'), (2, 2, 'PayPal'), (3, 2, 'Faktura');

INSERT IGNORE INTO TranslationProperties (ObjectType, PropertyName) VALUES
  ('ProductAdditionalCosts', 'AdditionalCostName'), ('ProductGovernmentalCosts', 'GovernmentalCostName'),
  ('LogoTypes', 'LogoTypeName'), ('LogoTypes', 'LogoTypeDescription'), ('LogoPositions', 'LogoPositionDescription');

-- Suppliers, inquiries and claims (issue 13): inquiry statuses, claim types, and inquiries (no route creates them).
INSERT INTO InquiryStatuses (InquiryStatusID, Code) VALUES (1, 'New'), (2, 'Answered');

INSERT INTO ClaimTypes (ClaimTypeID) VALUES (1), (2);

INSERT INTO ClaimTypeTranslations (ClaimTypeID, LanguageID, Name) VALUES
  (1, 1, 'Defective goods'), (2, 1, 'Late delivery'),
  (1, 2, 'Defekte varer'), (2, 2, 'Forsinket levering');

INSERT INTO Inquiries (InquiryID, InquiryStatusID, CustomerID, CompanyName, Email, ProductDescription, Quantity, InquiryDate) VALUES
  (1, 1, 9101, 'Inquiring Ltd', 'buyer@inquiring.test', 'Blue mugs with logo', 500, '2026-01-05 10:00:00'),
  (2, 2, 9101, 'Inquiring Ltd', 'buyer@inquiring.test', 'Printed pens', 2000, '2026-01-06 10:00:00'),
  (3, 1, 9102, 'Flagging Ltd', 'buyer@flagging.test', 'Tote bags', 300, '2026-01-07 10:00:00'),
  (4, 1, 9103, 'Reading Ltd', 'buyer@reading.test', 'Caps', 100, '2026-01-08 10:00:00'),
  (5, 1, 9104, 'Leaving Ltd', 'buyer@leaving.test', 'Umbrellas', 50, '2026-01-09 10:00:00');

INSERT INTO InquiryFiles (InquiryID, FileName) VALUES (1, 'mug-sketch.png'), (1, 'logo.pdf');

-- Reference data and site content (issue 6).

INSERT INTO Currencies (CurrencyID, Name, Code, Symbol, Position, ParentCurrencyID, IsDefault) VALUES
  (1, 'Danish krone', 'DKK', 'kr', 1, NULL, 1),
  (2, 'Euro', 'EUR', '€', 2, NULL, 0),
  (3, 'US dollar', 'USD', '$', 3, NULL, 0),
  (4, 'Swedish krona', 'SEK', 'kr', 4, NULL, 0),
  (5, 'Pound sterling', 'GBP', '£', 5, 2, 0);

INSERT INTO Countries (CountryID, Name, Alpha2Code, Alpha3Code, CurrencyID, isVATNumberMandatory, isCountry, isTransportationOriginCountry, PostalRegex, PostalCodeFormat, VaildPostalcode) VALUES
  (1, 'Denmark', 'DK', 'DNK', 1, 1, 1, 1, '^[0-9]{4}$', 'NNNN', '2100'),
  (2, 'Germany', 'DE', 'DEU', 2, 1, 1, 0, '^[0-9]{5}$', 'NNNNN', '10115'),
  (3, 'Sweden', 'SE', 'SWE', 4, 1, 1, 0, '^[0-9]{3} ?[0-9]{2}$', 'NNN NN', '114 55'),
  (4, 'United Kingdom', 'GB', 'GBR', 5, 0, 1, 0, '^[A-Z]{1,2}[0-9][A-Z0-9]? ?[0-9][A-Z]{2}$', 'A9 9AA', 'SW1A 1AA'),
  (5, 'United States', 'US', 'USA', 3, 0, 1, 0, '^[0-9]{5}(-[0-9]{4})?$', 'NNNNN', '10001'),
  (6, 'France', 'FR', 'FRA', 2, 1, 1, 0, '^[0-9]{5}$', 'NNNNN', '75001'),
  (7, 'Norway', 'NO', 'NOR', NULL, 0, 1, 0, '^[0-9]{4}$', 'NNNN', '0150'),
  (8, 'Poland', 'PL', 'POL', NULL, 1, 1, 0, NULL, NULL, NULL),
  (9, 'China', 'CN', 'CHN', NULL, 0, 1, 1, NULL, NULL, NULL),
  (10, 'China transport', 'X1', 'XX1', NULL, 0, 0, 1, NULL, NULL, NULL),
  (11, 'Switzerland transport', 'X2', 'XX2', NULL, 0, 0, 1, NULL, NULL, NULL);

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 1, 'Countries', 'CountryName', 'Denmark'), (2, 1, 'Countries', 'CountryName', 'Danmark'),
  (1, 2, 'Countries', 'CountryName', 'Germany'), (2, 2, 'Countries', 'CountryName', 'Tyskland'),
  (1, 3, 'Countries', 'CountryName', 'Sweden'), (2, 3, 'Countries', 'CountryName', 'Sverige'),
  (1, 1, 'Currencies', 'CurrencyName', 'Danish krone'), (2, 1, 'Currencies', 'CurrencyName', 'Danske kroner'),
  (1, 2, 'Currencies', 'CurrencyName', 'Euro'), (2, 2, 'Currencies', 'CurrencyName', 'Euro'),
  (1, 1, 'ProductAdditionalCostTypes', 'ProductAdditionalCostTypeName', 'Setup cost'),
  (2, 1, 'ProductAdditionalCostTypes', 'ProductAdditionalCostTypeName', 'Opstartsomkostning'),
  (1, 2, 'ProductAdditionalCostTypes', 'ProductAdditionalCostTypeName', 'Handling'),
  (2, 2, 'ProductAdditionalCostTypes', 'ProductAdditionalCostTypeName', 'Håndtering'),
  (1, 3, 'ProductAdditionalCostTypes', 'ProductAdditionalCostTypeName', 'Freight per kg'),
  (2, 3, 'ProductAdditionalCostTypes', 'ProductAdditionalCostTypeName', 'Fragt pr. kg');

INSERT INTO VATRates (CountryAlpha2Code, Percentage, ValidFrom, ValidTo) VALUES
  ('DK', 25, '2000-01-01', '9999-12-31'),
  ('DE', 16, '2000-01-01', '2007-01-01'),
  ('DE', 19, '2007-01-01', '9999-12-31'),
  ('SE', 25, '2000-01-01', '9999-12-31');

INSERT INTO CurrencyExchangeRateLists (CurrencyExchangeRateListID, CustomerID, ValidFrom, ValidTo) VALUES
  (1, 1, '2020-01-01', '2024-01-01'),
  (2, 1, '2024-01-01', '9999-12-31');

INSERT INTO CurrencyExchangeRates (CurrencyExchangeRateListID, CurrencyID, ExchangeRate) VALUES
  (1, 1, 1), (1, 2, 7.4500), (1, 3, 6.5000),
  (2, 1, 1), (2, 2, 7.4600), (2, 3, 6.9000), (2, 4, 0.6500);

INSERT INTO Themes (ThemeID, Name, Main, Lable, Alert, ButtonHover) VALUES
  (1, 'Blue', '#1f4e8c', '#ffffff', '#d9534f', '#163a69'),
  (2, 'Green', '#2e7d32', '#ffffff', '#d9534f', '#1b5e20');

INSERT INTO SocialMedias (SocialMediaID, Name, ShortCode, isDeleted) VALUES
  (1, 'Facebook', 'fb', 0), (2, 'LinkedIn', 'in', 0), (3, 'Instagram', 'ig', 0), (4, 'Google+', 'gp', 1);

INSERT INTO ProductAdditionalCostTypes (ProductAdditionalCostTypeID, Code) VALUES
  (1, 'setup'), (2, 'handling'), (3, 'kg');

INSERT INTO PackingTypes (PackingTypeID, PackingType, Name) VALUES
  (1, 'BOXED', 'Boxed'), (2, 'PALETIZED', 'Palletized');

INSERT IGNORE INTO TranslationProperties (ObjectType, PropertyName) VALUES
  ('Categories', 'CategoryName'), ('ProductSizes', 'ProductSizeName'), ('ProductColors', 'ProductColorName'),
  ('ProductProperties', 'PropertyName'), ('ProductUnits', 'ProductUnitName');

-- Product catalogue (issue 7): no route creates products, so the catalogue's rows are seeded, with the suppliers they name.
INSERT IGNORE INTO Suppliers (SupplierID, Name, QualityLevel) VALUES (1, 'Nordic Promo', 4), (2, 'Print Partners', 2);

INSERT INTO Products (ProductID, SupplierID, ProductIdManual, ImageName, CurrencyID, DeliveryWeeksFrom, DeliveryWeeksTo, MinimumOrder,
  isInternalStockProduct, StockBalance, StockBalanceAlert, VisibleDate, DiscontinuedDate, ProductNewEndDate, isDeleted, UnitHeight, UnitWidth, UnitDepth, HSCode,
  isIndexedBySearchEngines) VALUES
  (1, 1, 'NP-1001', 'mug.jpg', 1, 1, 2, 50, 0, 400, 100, '2024-01-01', NULL, '2099-01-01', 0, 10, 8, 8, '6912', 1),
  (2, 1, 'NP-1002', 'pen.jpg', 1, 2, 3, 250, 1, 20, 100, '2024-01-01', NULL, NULL, 0, 14, 1, 1, '9608', 0),
  (3, 2, 'PP-2001', 'bag.jpg', 1, 2, 4, 100, 0, 0, NULL, '2024-01-01', '2024-06-01', NULL, 1, NULL, NULL, NULL, NULL, 1),
  (4, 2, 'PP-2002', 'cap.jpg', 1, 3, 5, 100, 0, 60, 50, NULL, NULL, NULL, 0, NULL, NULL, NULL, NULL, 1);

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 1, 'Products', 'ProductName', 'Ceramic mug'), (1, 1, 'Products', 'ProductDescription', 'A white ceramic mug.'), (1, 1, 'Products', 'Material', 'Ceramic'),
  (1, 1, 'Products', 'ProductH1Name', 'Ceramic mug with your logo'), (1, 1, 'Products', 'ProductMetaDescription', 'Mugs printed with your logo.'),
  (2, 1, 'Products', 'ProductName', 'Keramikkrus'), (2, 1, 'Products', 'ProductH1Name', 'Keramikkrus med dit logo'),
  (1, 2, 'Products', 'ProductName', 'Ballpoint pen'), (1, 2, 'Products', 'ProductDescription', 'A blue ballpoint pen.'), (1, 2, 'Products', 'Material', 'Plastic'),
  (1, 3, 'Products', 'ProductName', 'Cotton bag'), (1, 3, 'Products', 'Material', 'Cotton'),
  (1, 4, 'Products', 'ProductName', 'Baseball cap'), (1, 4, 'Products', 'Material', 'Cotton');

INSERT INTO ProductImages (ProductImageID, ProductID, ImageName, Position, ShowInProductDetails) VALUES
  (1, 1, 'mug.jpg', 1, 1), (2, 2, 'pen.jpg', 1, 1);

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 1, 'ProductImages', 'ImageAlternativeText', 'Mug seen from the side');

INSERT INTO ProductPrices (ProductID, MinimumQuantity, MaximumQuantity, Price, isFixedPrice) VALUES
  (1, 50, 99, 20.0000, 0), (1, 100, 2147483647, 15.0000, 0), (2, 250, 2147483647, 3.5000, 0);

INSERT INTO ProductFutureStocks (ProductID, Value, Date) VALUES (1, 1000, '2099-03-01');
