-- Reference rows that the jobs need and that no route creates.

INSERT INTO Languages (LanguageID, Name, Code, ImageName, isDeleted, IsDefault) VALUES
  (1, 'English', 'en', 'en.png', 0, 1),
  (2, 'Dansk', 'da', 'da.png', 0, 0);

INSERT INTO PaymentTypes (PaymentTypeID, Code) VALUES
  (1, 'CreditCard'), (2, 'PayPal'), (3, 'Invoice');

INSERT INTO PaymentTypeTranslations (PaymentTypeID, LanguageID, Name) VALUES
  (1, 1, 'Credit card'), (2, 1, 'PayPal'), (3, 1, 'Invoice'),
  (1, 2, 'Betalingskort'), (2, 2, 'PayPal'), (3, 2, 'Faktura');

-- Product catalogue (issue 7): no route creates suppliers or products, so the catalogue's rows are seeded.
INSERT IGNORE INTO Currencies (CurrencyID, Code, Symbol, IsDefault) VALUES (1, 'DKK', 'kr', 1), (2, 'EUR', '€', 0);

INSERT IGNORE INTO Suppliers (SupplierID, Name, QualityLevel) VALUES (1, 'Nordic Promo', 4), (2, 'Print Partners', 2);

INSERT INTO Products (ProductID, SupplierID, ProductIdManual, ImageName, CurrencyID, DeliveryWeeksFrom, DeliveryWeeksTo, MinimumOrder,
  isInternalStockProduct, StockBalance, StockBalanceAlert, VisibleDate, DiscontinuedDate, ProductNewEndDate, isDeleted, UnitHeight, UnitWidth, UnitDepth, HSCode) VALUES
  (1, 1, 'NP-1001', 'mug.jpg', 1, 1, 2, 50, 0, 400, 100, '2024-01-01', NULL, '2099-01-01', 0, 10, 8, 8, '6912'),
  (2, 1, 'NP-1002', 'pen.jpg', 1, 2, 3, 250, 1, 20, 100, '2024-01-01', NULL, NULL, 0, 14, 1, 1, '9608'),
  (3, 2, 'PP-2001', 'bag.jpg', 1, 2, 4, 100, 0, 0, NULL, '2024-01-01', '2024-06-01', NULL, 1, NULL, NULL, NULL, NULL),
  (4, 2, 'PP-2002', 'cap.jpg', 1, 3, 5, 100, 0, 60, 50, NULL, NULL, NULL, 0, NULL, NULL, NULL, NULL);

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 1, 'Products', 'ProductName', 'Ceramic mug'), (1, 1, 'Products', 'ProductDescription', 'A white ceramic mug.'), (1, 1, 'Products', 'Material', 'Ceramic'),
  (2, 1, 'Products', 'ProductName', 'Keramikkrus'),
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
