-- Reference rows that the jobs need and that no route creates.

INSERT INTO Languages (LanguageID, Name, Code, ImageName, isDeleted, IsDefault) VALUES
  (1, 'English', 'en', 'en.png', 0, 1),
  (2, 'Dansk', 'da', 'da.png', 0, 0);

INSERT INTO PaymentTypes (PaymentTypeID, Code) VALUES
  (1, 'CreditCard'), (2, 'PayPal'), (3, 'Invoice');

INSERT INTO PaymentTypeTranslations (PaymentTypeID, LanguageID, Name) VALUES
  (1, 1, 'Credit card'), (2, 1, 'PayPal'), (3, 1, 'Invoice'),
  (1, 2, 'Betalingskort'), (2, 2, 'PayPal'), (3, 2, 'Faktura');

INSERT IGNORE INTO Currencies (CurrencyID, Code) VALUES
  (1, 'DKK'), (2, 'EUR');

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
