-- Reference rows that the jobs need and that no route creates.

INSERT INTO Languages (LanguageID, Name, Code, ImageName, isDeleted, IsDefault) VALUES
  (1, 'English', 'en', 'en.png', 0, 1),
  (2, 'Dansk', 'da', 'da.png', 0, 0);

INSERT INTO PaymentTypes (PaymentTypeID, Code) VALUES
  (1, 'CreditCard'), (2, 'PayPal'), (3, 'Invoice');

INSERT INTO PaymentTypeTranslations (PaymentTypeID, LanguageID, Name) VALUES
  (1, 1, 'Credit card'), (2, 1, 'PayPal'), (3, 1, 'Invoice'),
  (1, 2, 'Betalingskort'), (2, 2, 'PayPal'), (3, 2, 'Faktura');

INSERT INTO WebshopMenus (Code, Name, URL) VALUES
  ('Shop', 'Shop details', 'shop-details'), ('Users', 'Users', 'users'), ('Payment', 'Payment', 'payment'),
  ('Currency', 'Currencies', 'currencies'), ('WebshopColor', 'Webshop colours', 'webshop-colors'), ('Categories', 'Categories', 'categories'),
  ('Products', 'Products', 'products'), ('Languages', 'Languages', 'languages'), ('Footer', 'Footer', 'footer');
