-- Procedures of the reference data: languages, payment types, currencies, exchange rates, countries, VAT,
-- translations, themes, social medias, footer links, billboard ads, folders, object change history,
-- news subscriptions, product units, brands, additional cost types.
DELIMITER //

CREATE PROCEDURE GetLanguages(IN LanguageID INT, IN CustomerID INT, IN Deleted BOOLEAN, IN IsFrontOrderbyname BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  SELECT l.LanguageID, l.Name, l.Code, l.ImageName, l.isDeleted, l.IsDefault
  FROM Languages l
  WHERE (LanguageID IS NULL OR l.LanguageID = LanguageID)
    AND (IFNULL(Deleted, 0) = 1 OR l.isDeleted = 0)
    AND (CustomerID IS NULL OR EXISTS (SELECT 1 FROM Customers_Languages cl WHERE cl.CustomerID = CustomerID AND cl.LanguageID = l.LanguageID))
  ORDER BY CASE WHEN IFNULL(IsFrontOrderbyname, 0) = 1 THEN l.Name END, l.LanguageID;
END //

CREATE PROCEDURE CreateLanguage(IN Name VARCHAR(100), IN Code VARCHAR(10), IN ImageName VARCHAR(255), IN isDeleted BOOLEAN, OUT LanguageID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO Languages (Name, Code, ImageName, isDeleted) VALUES (Name, Code, ImageName, IFNULL(isDeleted, 0));
  SET LanguageID = LAST_INSERT_ID();
END //

CREATE PROCEDURE UpdateLanguage(IN Name VARCHAR(100), IN Code VARCHAR(10), IN ImageName VARCHAR(255), IN isDeleted BOOLEAN, IN LanguageID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Languages l SET l.Name = Name, l.Code = Code, l.ImageName = ImageName, l.isDeleted = IFNULL(isDeleted, 0)
  WHERE l.LanguageID = LanguageID;
END //

CREATE PROCEDURE GetPaymentTypes(IN LanguageCode VARCHAR(10), OUT RETURN_VALUE INT)
BEGIN
  SELECT pt.PaymentTypeID, pt.Code, t.Name AS PaymentTypeName
  FROM PaymentTypes pt
  LEFT JOIN Languages l ON l.Code = LanguageCode
  LEFT JOIN PaymentTypeTranslations t ON t.PaymentTypeID = pt.PaymentTypeID AND t.LanguageID = l.LanguageID
  ORDER BY pt.PaymentTypeID;
END //

CREATE PROCEDURE GetPaymentTypesAvailable(IN LanguageCode VARCHAR(10), IN UserID INT, IN CustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT pt.PaymentTypeID, pt.Code, t.Name AS PaymentTypeName
  FROM PaymentTypes pt
  JOIN Customers_PaymentTypes cpt ON cpt.PaymentTypeID = pt.PaymentTypeID
  LEFT JOIN Languages l ON l.Code = LanguageCode
  LEFT JOIN PaymentTypeTranslations t ON t.PaymentTypeID = pt.PaymentTypeID AND t.LanguageID = l.LanguageID
  WHERE cpt.CustomerID = IFNULL(CustomerID, (SELECT u.CustomerID FROM Users u WHERE u.UserID = UserID))
  ORDER BY pt.PaymentTypeID;
END //


CREATE FUNCTION CurrencyIsDefault(IsDefault BOOLEAN, CustomerPosition INT) RETURNS BOOLEAN DETERMINISTIC
RETURN IF(CustomerPosition IS NULL, IsDefault, CustomerPosition = 1) //

CREATE PROCEDURE GetCurrencies(IN LanguageCode VARCHAR(10), IN CountryCode VARCHAR(2), IN CustomerID INT, IN IsFrontOrderbyname BOOLEAN, IN CurrencyID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT c.CurrencyID, COALESCE(t.PropertyValue, c.Name) AS Name, c.Code, c.Symbol,
         IFNULL(cc.Position, c.Position) AS Position, c.ParentCurrencyID, pc.Code AS ParentCurrencyCode,
         CurrencyIsDefault(c.IsDefault, cc.Position) AS IsDefault
  FROM Currencies c
  LEFT JOIN Currencies pc ON pc.CurrencyID = c.ParentCurrencyID
  LEFT JOIN Customers_Currencies cc ON cc.CurrencyID = c.CurrencyID AND cc.CustomerID = CustomerID
  LEFT JOIN Languages l ON l.Code = LanguageCode
  LEFT JOIN Translations t ON t.ObjectType = 'Currencies' AND t.ObjectID = c.CurrencyID AND t.LanguageID = l.LanguageID AND t.PropertyName = 'CurrencyName'
  WHERE (CurrencyID IS NULL OR c.CurrencyID = CurrencyID)
    AND (CustomerID IS NULL OR cc.CustomerID IS NOT NULL)
    AND (CountryCode IS NULL OR EXISTS (SELECT 1 FROM Countries co WHERE co.Alpha2Code = CountryCode AND co.CurrencyID = c.CurrencyID))
  ORDER BY CASE WHEN IFNULL(IsFrontOrderbyname, 0) = 1 THEN COALESCE(t.PropertyValue, c.Name) END, IFNULL(cc.Position, c.Position), c.CurrencyID;
END //

CREATE PROCEDURE GetAllowedCustomerCurrencies(IN CustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT c.CurrencyID, c.Name AS CurrencyName, c.Code AS CurrencyCode,
         IF(cc.CurrencyID IS NULL, 0, 1) AS isAllowedOnWebshop, IF(cc.IsDefault, 1, 0) AS IsDefault
  FROM Currencies c
  LEFT JOIN Customers_Currencies cc ON cc.CurrencyID = c.CurrencyID AND cc.CustomerID = CustomerID
  ORDER BY c.Position, c.CurrencyID;
END //

CREATE PROCEDURE UpdateAllowedCustomerCurrencies(IN CustomersCurrenciesTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DELETE FROM Customers_Currencies WHERE CustomerID IN
    (SELECT j.CustomerID FROM JSON_TABLE(CustomersCurrenciesTableParameter, '$[*]' COLUMNS(CustomerID INT PATH '$.CustomerID')) j);
  -- the C# gives the default currency position 1
  INSERT INTO Customers_Currencies (CustomerID, CurrencyID, Position, IsDefault)
  SELECT j.CustomerID, j.CurrencyID, j.Position, j.Position = 1
  FROM JSON_TABLE(CustomersCurrenciesTableParameter, '$[*]' COLUMNS(CustomerID INT PATH '$.CustomerID', CurrencyID INT PATH '$.CurrencyID',
       Position INT PATH '$.Position', Action VARCHAR(10) PATH '$.Action')) j
  WHERE j.Action = 'update';
END //

CREATE PROCEDURE GetAllCurrencies(IN LanguageCode VARCHAR(10), OUT RETURN_VALUE INT)
BEGIN
  SELECT c.CurrencyID, c.Name, c.Code, c.Symbol, c.ParentCurrencyID FROM Currencies c ORDER BY c.Position, c.CurrencyID;
  SELECT t.TranslationID, t.LanguageID, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'Currencies' AND (LanguageCode IS NULL OR l.Code = LanguageCode)
  ORDER BY t.ObjectID, t.LanguageID;
END //

CREATE PROCEDURE GetCurrencyExchangeRates(IN History INT, IN Date DATETIME, IN CustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT l.CurrencyExchangeRateListID, l.ValidFrom, l.ValidTo, l.CustomerID
  FROM CurrencyExchangeRateLists l
  WHERE l.CustomerID = CustomerID AND (IFNULL(History, 0) = 1 OR (IFNULL(Date, NOW()) >= l.ValidFrom AND IFNULL(Date, NOW()) < l.ValidTo))
  ORDER BY l.ValidFrom DESC;
  SELECT r.CurrencyExchangeRateID, r.CurrencyExchangeRateListID, r.CurrencyID, c.Code AS CurrencyCode, r.ExchangeRate
  FROM CurrencyExchangeRates r
  JOIN CurrencyExchangeRateLists l ON l.CurrencyExchangeRateListID = r.CurrencyExchangeRateListID
  JOIN Currencies c ON c.CurrencyID = r.CurrencyID
  WHERE l.CustomerID = CustomerID AND (IFNULL(History, 0) = 1 OR (IFNULL(Date, NOW()) >= l.ValidFrom AND IFNULL(Date, NOW()) < l.ValidTo))
  ORDER BY r.CurrencyExchangeRateID;
END //

CREATE PROCEDURE GetCountries(IN LanguageCode VARCHAR(10), IN TransportationOriginCountries BOOLEAN, IN IsUserCountries BOOLEAN, IN CustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT COALESCE(t.PropertyValue, co.Name) AS CountryName, co.Alpha2Code, co.Alpha3Code, co.isVATNumberMandatory
  FROM Countries co
  LEFT JOIN Languages l ON l.Code = LanguageCode
  LEFT JOIN Translations t ON t.ObjectType = 'Countries' AND t.ObjectID = co.CountryID AND t.LanguageID = l.LanguageID AND t.PropertyName = 'CountryName'
  WHERE IF(IFNULL(TransportationOriginCountries, 0) = 1, co.isTransportationOriginCountry = 1, co.isCountry = 1)
    AND (IFNULL(IsUserCountries, 0) = 0 OR EXISTS (SELECT 1 FROM Customers_Countries cc WHERE cc.CustomerID = CustomerID AND cc.CountryID = co.CountryID))
  ORDER BY CountryName;
END //

CREATE PROCEDURE GetCountriesExport(IN LanguageCode VARCHAR(10), OUT RETURN_VALUE INT)
BEGIN
  SELECT co.CountryID, co.Alpha2Code, co.Alpha3Code, co.isVATNumberMandatory, co.isCountry FROM Countries co ORDER BY co.CountryID;
  SELECT t.TranslationID, t.LanguageID, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'Countries' AND (LanguageCode IS NULL OR l.Code = LanguageCode)
  ORDER BY t.ObjectID, t.LanguageID;
END //

CREATE PROCEDURE GetPostalCodeRegex(IN CountryCode VARCHAR(2), OUT RETURN_VALUE INT)
BEGIN
  SELECT co.PostalRegex, co.PostalCodeFormat, co.VaildPostalcode FROM Countries co WHERE co.Alpha2Code = CountryCode;
END //

CREATE PROCEDURE GetVAT(IN LanguageCode VARCHAR(10), IN CustomerCountryAlpha2Code VARCHAR(2), IN Date DATETIME, OUT RETURN_VALUE INT)
BEGIN
  SELECT COALESCE(t.PropertyValue, co.Name) AS CountryName, v.Percentage AS VATPercentage
  FROM VATRates v
  LEFT JOIN Countries co ON co.Alpha2Code = v.CountryAlpha2Code
  LEFT JOIN Languages l ON l.Code = LanguageCode
  LEFT JOIN Translations t ON t.ObjectType = 'Countries' AND t.ObjectID = co.CountryID AND t.LanguageID = l.LanguageID AND t.PropertyName = 'CountryName'
  WHERE v.CountryAlpha2Code = CustomerCountryAlpha2Code AND IFNULL(Date, NOW()) >= v.ValidFrom AND IFNULL(Date, NOW()) < v.ValidTo;
END //

CREATE PROCEDURE GetVATRates(IN LanguageCode VARCHAR(10), IN History INT, IN Date DATETIME, IN CountryAlpha2Code VARCHAR(2), OUT RETURN_VALUE INT)
BEGIN
  SELECT v.VATRateID, v.CountryAlpha2Code, COALESCE(t.PropertyValue, co.Name) AS CountryName, v.Percentage, v.ValidFrom, v.ValidTo
  FROM VATRates v
  LEFT JOIN Countries co ON co.Alpha2Code = v.CountryAlpha2Code
  LEFT JOIN Languages l ON l.Code = LanguageCode
  LEFT JOIN Translations t ON t.ObjectType = 'Countries' AND t.ObjectID = co.CountryID AND t.LanguageID = l.LanguageID AND t.PropertyName = 'CountryName'
  WHERE (CountryAlpha2Code IS NULL OR v.CountryAlpha2Code = CountryAlpha2Code)
    AND (IFNULL(History, 0) = 1 OR (IFNULL(Date, NOW()) >= v.ValidFrom AND IFNULL(Date, NOW()) < v.ValidTo))
  ORDER BY v.CountryAlpha2Code, v.ValidFrom, v.VATRateID;
END //

CREATE PROCEDURE CreateVATRate(IN CountryAlpha2Code VARCHAR(2), IN Percentage DOUBLE, OUT VATRateID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE Now DATETIME DEFAULT NOW();
  IF Percentage IS NOT NULL THEN
    UPDATE VATRates v SET v.ValidTo = Now WHERE v.CountryAlpha2Code = CountryAlpha2Code AND v.ValidTo > Now;
    INSERT INTO VATRates (CountryAlpha2Code, Percentage, ValidFrom, ValidTo) VALUES (CountryAlpha2Code, Percentage, Now, '9999-12-31');
    SET VATRateID = LAST_INSERT_ID();
  END IF;
END //

CREATE PROCEDURE SaveObjectTranslations(IN ObjectType VARCHAR(50), IN ObjectID INT, IN TranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS NewTranslations;
  CREATE TEMPORARY TABLE NewTranslations AS
  SELECT IFNULL(j.LanguageID, l.LanguageID) AS LanguageID, j.PropertyName, j.PropertyValue, IFNULL(j.Action, '') AS Action
  FROM JSON_TABLE(TranslationsTableParameter, '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID', LanguageCode VARCHAR(10) PATH '$.LanguageCode',
       PropertyName VARCHAR(50) PATH '$.PropertyName', PropertyValue LONGTEXT PATH '$.PropertyValue', Action VARCHAR(20) PATH '$.Action')) j
  LEFT JOIN Languages l ON l.Code = j.LanguageCode;
  DELETE t FROM Translations t JOIN NewTranslations n ON n.LanguageID = t.LanguageID AND n.PropertyName = t.PropertyName
  WHERE t.ObjectType = ObjectType AND t.ObjectID = ObjectID;
  INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue)
  SELECT n.LanguageID, ObjectID, ObjectType, n.PropertyName, n.PropertyValue FROM NewTranslations n WHERE n.Action <> 'delete';
  DROP TEMPORARY TABLE NewTranslations;
END //

-- writes the translations of one object: delete removes, nochange leaves, any other action sets the value
CREATE PROCEDURE SaveTranslations(IN pObjectType VARCHAR(50), IN pObjectID INT, IN pTranslations LONGTEXT, IN pParentUID VARCHAR(50))
BEGIN
  DELETE t FROM Translations t
  JOIN JSON_TABLE(pTranslations, '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID', LanguageCode VARCHAR(10) PATH '$.LanguageCode',
       PropertyName VARCHAR(50) PATH '$.PropertyName', ParentUID VARCHAR(50) PATH '$.ParentUID', Act VARCHAR(20) PATH '$.Action')) j
  LEFT JOIN Languages l ON l.Code = j.LanguageCode
  WHERE t.ObjectType = pObjectType AND t.ObjectID = pObjectID AND t.PropertyName = j.PropertyName
    AND t.LanguageID = IFNULL(j.LanguageID, l.LanguageID) AND (pParentUID IS NULL OR j.ParentUID = pParentUID)
    AND IFNULL(j.Act, '') <> 'nochange';
  INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue)
  SELECT IFNULL(j.LanguageID, l.LanguageID), pObjectID, pObjectType, j.PropertyName, j.PropertyValue
  FROM JSON_TABLE(pTranslations, '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID', LanguageCode VARCHAR(10) PATH '$.LanguageCode',
       PropertyName VARCHAR(50) PATH '$.PropertyName', PropertyValue LONGTEXT PATH '$.PropertyValue', ParentUID VARCHAR(50) PATH '$.ParentUID',
       Act VARCHAR(20) PATH '$.Action')) j
  LEFT JOIN Languages l ON l.Code = j.LanguageCode
  WHERE (pParentUID IS NULL OR j.ParentUID = pParentUID) AND IFNULL(j.Act, '') NOT IN ('nochange', 'delete')
    AND j.PropertyValue IS NOT NULL AND IFNULL(j.LanguageID, l.LanguageID) IS NOT NULL;
END //

CREATE PROCEDURE GetDefaultTranslations(IN ObjectType VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  SELECT l.LanguageID, l.Code AS LanguageCode, 0 AS ObjectID, tp.ObjectType, tp.PropertyName, '' AS PropertyValue
  FROM TranslationProperties tp CROSS JOIN Languages l
  WHERE tp.ObjectType = ObjectType AND l.isDeleted = 0
  ORDER BY l.LanguageID, tp.PropertyName;
END //

CREATE PROCEDURE GetThemes(OUT RETURN_VALUE INT)
BEGIN
  SELECT t.ThemeID, t.Name FROM Themes t ORDER BY t.ThemeID;
END //

CREATE PROCEDURE GetSocialMedias(IN Deleted BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  SELECT s.SocialMediaID, s.Name, s.ShortCode FROM SocialMedias s WHERE IFNULL(Deleted, 0) = 1 OR s.isDeleted = 0 ORDER BY s.SocialMediaID;
END //

CREATE PROCEDURE GetFooterLinks(IN LanguageCode VARCHAR(10), IN CustomerID INT, IN FooterLinkID INT, IN IncludeChildCustomers BOOLEAN,
  IN PageIndex INT, IN PageSize INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE Skip INT DEFAULT (PageIndex - 1) * PageSize;
  SELECT f.FooterLinkID AS ID, f.CustomerID AS customerID, c.Name AS CustomerName, CAST(COUNT(*) OVER () AS SIGNED) AS TotalItemsCount
  FROM FooterLinks f LEFT JOIN Customers c ON c.CustomerID = f.CustomerID
  WHERE (FooterLinkID IS NULL OR f.FooterLinkID = FooterLinkID)
    AND (CustomerID IS NULL OR f.CustomerID = CustomerID OR (IFNULL(IncludeChildCustomers, 0) = 1 AND c.ParentCustomerID = CustomerID))
  ORDER BY f.CustomerID, f.Position
  LIMIT Skip, PageSize;
  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t
  JOIN Languages l ON l.LanguageID = t.LanguageID
  JOIN FooterLinks f ON f.FooterLinkID = t.ObjectID
  LEFT JOIN Customers c ON c.CustomerID = f.CustomerID
  WHERE t.ObjectType = 'FooterLinks' AND (LanguageCode IS NULL OR l.Code = LanguageCode)
    AND (FooterLinkID IS NULL OR f.FooterLinkID = FooterLinkID)
    AND (CustomerID IS NULL OR f.CustomerID = CustomerID OR (IFNULL(IncludeChildCustomers, 0) = 1 AND c.ParentCustomerID = CustomerID));
END //

CREATE PROCEDURE UpdateFooterLink(IN FooterLinkID INT, IN CustomerID INT, IN TranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE ID INT DEFAULT FooterLinkID;
  IF ID IS NULL THEN
    INSERT INTO FooterLinks (CustomerID, Position)
    SELECT CustomerID, IFNULL(MAX(f.Position), 0) + 1 FROM FooterLinks f WHERE f.CustomerID <=> CustomerID;
    SET ID = LAST_INSERT_ID(), RETURN_VALUE = 1;
  ELSE
    UPDATE FooterLinks f SET f.CustomerID = CustomerID WHERE f.FooterLinkID = ID;
    SET RETURN_VALUE = IF(EXISTS (SELECT 1 FROM FooterLinks f WHERE f.FooterLinkID = ID), 2, 0);
  END IF;
  IF RETURN_VALUE > 0 THEN
    CALL SaveObjectTranslations('FooterLinks', ID, TranslationsTableParameter, @rv);
  END IF;
END //

CREATE PROCEDURE DeleteFooterLink(IN FooterLinkID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE Customer INT;
  DECLARE Pos INT;
  SELECT f.CustomerID, f.Position INTO Customer, Pos FROM FooterLinks f WHERE f.FooterLinkID = FooterLinkID;
  DELETE f FROM FooterLinks f WHERE f.FooterLinkID = FooterLinkID;
  SET RETURN_VALUE = ROW_COUNT();
  DELETE t FROM Translations t WHERE t.ObjectType = 'FooterLinks' AND t.ObjectID = FooterLinkID;
  UPDATE FooterLinks f SET f.Position = f.Position - 1 WHERE f.CustomerID <=> Customer AND f.Position > Pos;
END //

CREATE PROCEDURE ChangeFooterlinkPosition(IN CurrentPosition INT, IN CustomerID INT, IN DesiredPosition INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE ID INT;
  SELECT f.FooterLinkID INTO ID FROM FooterLinks f WHERE f.CustomerID = CustomerID AND f.Position = CurrentPosition;
  IF CurrentPosition = DesiredPosition THEN
    SET RETURN_VALUE = -1;
  ELSEIF ID IS NULL OR NOT EXISTS (SELECT 1 FROM FooterLinks f WHERE f.CustomerID = CustomerID AND f.Position = DesiredPosition) THEN
    SET RETURN_VALUE = 0;
  ELSE
    UPDATE FooterLinks f SET f.Position = f.Position + IF(DesiredPosition > CurrentPosition, -1, 1)
    WHERE f.CustomerID = CustomerID AND f.Position BETWEEN LEAST(CurrentPosition, DesiredPosition) AND GREATEST(CurrentPosition, DesiredPosition);
    UPDATE FooterLinks f SET f.Position = DesiredPosition WHERE f.FooterLinkID = ID;
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE GetBillboardAds(IN PageSize INT, IN PageIndex INT, IN CustomerID INT, IN BillboardAdId INT, IN LanguageCode VARCHAR(10),
  IN Admin INT, IN UserID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE Skip INT DEFAULT (PageIndex - 1) * PageSize;
  SELECT b.BillboardAdID, b.ImageName, b.SupplierID, b.CustomerID, b.VisibleOnEvraFen, b.AdURL, b.Position, b.LanguageID,
         l.Code AS LanguageCode, CAST(COUNT(*) OVER () AS SIGNED) AS TotalItemsCount
  FROM BillboardAds b LEFT JOIN Languages l ON l.LanguageID = b.LanguageID
  WHERE (BillboardAdId IS NULL OR b.BillboardAdID = BillboardAdId) AND (CustomerID IS NULL OR b.CustomerID = CustomerID)
    AND (LanguageCode IS NULL OR l.Code = LanguageCode)
    AND (IFNULL(Admin, 0) = 1 OR UserID IS NULL OR NOT EXISTS (SELECT 1 FROM BillboardAds_ProductRoles bp WHERE bp.BillboardAdID = b.BillboardAdID)
      OR EXISTS (SELECT 1 FROM BillboardAds_ProductRoles bp JOIN Users_ProductRoles up ON up.ProductRoleID = bp.ProductRoleID
                 WHERE bp.BillboardAdID = b.BillboardAdID AND up.UserID = UserID))
  ORDER BY b.CustomerID, b.Position
  LIMIT Skip, PageSize;
  SELECT bp.BillboardAdID, pr.ProductRoleID, pr.Name AS ProductRoleName
  FROM BillboardAds_ProductRoles bp JOIN ProductRoles pr ON pr.ProductRoleID = bp.ProductRoleID
  WHERE BillboardAdId IS NULL OR bp.BillboardAdID = BillboardAdId;
END //

CREATE PROCEDURE CreateBillboardAd(IN ImageName VARCHAR(100), IN AdURL VARCHAR(500), IN CustomerID INT, IN VisibleOnEvraFen BOOLEAN, IN LanguageID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO BillboardAds (ImageName, AdURL, CustomerID, VisibleOnEvraFen, LanguageID, Position)
  SELECT ImageName, AdURL, CustomerID, IFNULL(VisibleOnEvraFen, 0), LanguageID, IFNULL(MAX(b.Position), 0) + 1
  FROM BillboardAds b WHERE b.CustomerID <=> CustomerID;
END //

CREATE PROCEDURE UpdateBillboardAd(IN BillboardAdID INT, IN ImageName VARCHAR(100), IN AdURL VARCHAR(500), IN SupplierID INT, IN VisibleOnEvraFen BOOLEAN, IN LanguageID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE BillboardAds b SET b.ImageName = ImageName, b.AdURL = AdURL, b.SupplierID = SupplierID,
         b.VisibleOnEvraFen = IFNULL(VisibleOnEvraFen, 0), b.LanguageID = LanguageID
  WHERE b.BillboardAdID = BillboardAdID;
END //

CREATE PROCEDURE DeleteBillboardAd(IN BillboardAdId INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE Customer INT;
  DECLARE Pos INT;
  SELECT b.CustomerID, b.Position INTO Customer, Pos FROM BillboardAds b WHERE b.BillboardAdID = BillboardAdId;
  DELETE b FROM BillboardAds b WHERE b.BillboardAdID = BillboardAdId;
  SET RETURN_VALUE = ROW_COUNT();
  DELETE bp FROM BillboardAds_ProductRoles bp WHERE bp.BillboardAdID = BillboardAdId;
  UPDATE BillboardAds b SET b.Position = b.Position - 1 WHERE b.CustomerID <=> Customer AND b.Position > Pos;
END //

CREATE PROCEDURE ChangeBillBoardPosition(IN CurrentPosition INT, IN CustomerID INT, IN DesiredPosition INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE ID INT;
  SELECT b.BillboardAdID INTO ID FROM BillboardAds b WHERE b.CustomerID = CustomerID AND b.Position = CurrentPosition;
  IF CurrentPosition = DesiredPosition THEN
    SET RETURN_VALUE = -1;
  ELSEIF ID IS NULL OR NOT EXISTS (SELECT 1 FROM BillboardAds b WHERE b.CustomerID = CustomerID AND b.Position = DesiredPosition) THEN
    SET RETURN_VALUE = 0;
  ELSE
    UPDATE BillboardAds b SET b.Position = b.Position + IF(DesiredPosition > CurrentPosition, -1, 1)
    WHERE b.CustomerID = CustomerID AND b.Position BETWEEN LEAST(CurrentPosition, DesiredPosition) AND GREATEST(CurrentPosition, DesiredPosition);
    UPDATE BillboardAds b SET b.Position = DesiredPosition WHERE b.BillboardAdID = ID;
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE GetFolders(IN LanguageCode VARCHAR(10), IN Deleted INT, IN UserId INT, IN CurrencyID INT, IN CustomerID INT, IN FolderTypes VARCHAR(255),
  IN FolderID INT, IN FilterBatchProducts INT, IN SortBy INT, IN ColorID INT, OUT RETURN_VALUE INT)
BEGIN
  IF FolderID IS NULL THEN
    SELECT f.FolderID, f.ParentFolderID, f.UserID, f.FolderTitle, f.Type, f.isDeleted
    FROM Folders f
    WHERE f.UserID = UserId AND (IFNULL(Deleted, 0) = 1 OR f.isDeleted = 0)
      AND (IFNULL(FolderTypes, '') = '' OR FIND_IN_SET(f.Type, FolderTypes) > 0)
    ORDER BY f.FolderID;
    SELECT fp.FolderID, fp.ProductID
    FROM FolderProducts fp JOIN Folders f ON f.FolderID = fp.FolderID
    WHERE f.UserID = UserId;
  ELSE
    SELECT f.FolderID, IF(f.FolderID = FolderID, NULL, f.ParentFolderID) AS ParentFolderID, f.UserID, f.FolderTitle, f.Type, f.isDeleted
    FROM Folders f
    WHERE (f.FolderID = FolderID OR f.ParentFolderID = FolderID) AND (IFNULL(Deleted, 0) = 1 OR f.isDeleted = 0)
    ORDER BY f.FolderID;
    DROP TEMPORARY TABLE IF EXISTS PreviewPage;
    CREATE TEMPORARY TABLE PreviewPage AS
    SELECT x.ProductID, x.ProductName, COUNT(*) OVER () AS TotalItemsCount, ROW_NUMBER() OVER (ORDER BY CASE WHEN SortBy = 3 THEN x.ProductIdManual END,
        CASE WHEN SortBy = 1 THEN x.ProductName END, CASE WHEN SortBy = 2 THEN x.CreationDate END DESC, x.ProductID) AS Position, x.FolderID FROM (
      SELECT fp.FolderID, p.ProductID, ProductText(p.ProductID, 'Products', LanguageCode, 'ProductName', CustomerID) AS ProductName, p.ProductIdManual, p.CreationDate
      FROM FolderProducts fp
      JOIN Folders f ON f.FolderID = fp.FolderID
      JOIN Products p ON p.ProductID = fp.ProductID
      WHERE (f.FolderID = FolderID OR f.ParentFolderID = FolderID)
        AND (ColorID IS NULL OR EXISTS (SELECT 1 FROM Products_ProductColors ppc WHERE ppc.ProductID = p.ProductID AND ppc.ProductColorID = ColorID))
        AND (CustomerID IS NULL OR EXISTS (SELECT 1 FROM Customers_Products cp WHERE cp.ProductID = p.ProductID AND cp.CustomerID = CustomerID AND cp.IsPublished = 1))
        AND (IFNULL(FilterBatchProducts, 0) = 0 OR p.ProductBatchID IS NULL)
    ) x;
    CALL PreviewProductSets(LanguageCode, CustomerID, IFNULL(CurrencyID, (SELECT MIN(c.CurrencyID) FROM Currencies c WHERE c.IsDefault = 1)),
      IFNULL((SELECT cu.TreatDeliveryWeeksAsDaysForISPs FROM Customers cu WHERE cu.CustomerID = CustomerID), 0), 1, @PreviewSetsReturn);
    DROP TEMPORARY TABLE PreviewPage;
  END IF;
END //

CREATE PROCEDURE UpdateFolderProducts(IN FolderProducts_TableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DELETE fp FROM FolderProducts fp
  JOIN JSON_TABLE(FolderProducts_TableParameter, '$[*]' COLUMNS(FolderID INT PATH '$.FolderID', ProductID INT PATH '$.ProductID', Action VARCHAR(20) PATH '$.Action')) j
    ON j.FolderID = fp.FolderID AND j.ProductID = fp.ProductID
  WHERE j.Action = 'delete';
  INSERT IGNORE INTO FolderProducts (FolderID, ProductID, CreationDate)
  SELECT j.FolderID, j.ProductID, NOW()
  FROM JSON_TABLE(FolderProducts_TableParameter, '$[*]' COLUMNS(FolderID INT PATH '$.FolderID', ProductID INT PATH '$.ProductID', Action VARCHAR(20) PATH '$.Action')) j
  WHERE IFNULL(j.Action, '') <> 'delete';
  SET RETURN_VALUE = 1;
END //

CREATE PROCEDURE CreateFolder(IN FolderTableParameter LONGTEXT, IN FolderProducts_TableParameter LONGTEXT, OUT FolderID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO Folders (ParentFolderID, UserID, FolderTitle, Type, isDeleted)
  SELECT j.ParentFolderID, j.UserId, j.FolderTitle, j.Type, j.IsDeleted IN ('True', '1')
  FROM JSON_TABLE(FolderTableParameter, '$[*]' COLUMNS(ParentFolderID INT PATH '$.ParentFolderID', UserId INT PATH '$.UserId',
       FolderTitle VARCHAR(400) PATH '$.FolderTitle', Type VARCHAR(50) PATH '$.Type', IsDeleted VARCHAR(10) PATH '$.IsDeleted')) j;
  SET FolderID = LAST_INSERT_ID();
  INSERT IGNORE INTO FolderProducts (FolderID, ProductID, CreationDate)
  SELECT FolderID, j.ProductID, NOW()
  FROM JSON_TABLE(FolderProducts_TableParameter, '$[*]' COLUMNS(ProductID INT PATH '$.ProductID', Action VARCHAR(20) PATH '$.Action')) j
  WHERE IFNULL(j.Action, '') <> 'delete';
END //

CREATE PROCEDURE UpdateFolder(IN FolderTableParameter LONGTEXT, IN FolderProducts_TableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Folders f
  JOIN JSON_TABLE(FolderTableParameter, '$[*]' COLUMNS(FolderID INT PATH '$.FolderID', ParentFolderID INT PATH '$.ParentFolderID', UserId INT PATH '$.UserId',
       FolderTitle VARCHAR(400) PATH '$.FolderTitle', Type VARCHAR(50) PATH '$.Type', IsDeleted VARCHAR(10) PATH '$.IsDeleted')) j
    ON j.FolderID = f.FolderID
  SET f.ParentFolderID = j.ParentFolderID, f.UserID = j.UserId, f.FolderTitle = j.FolderTitle, f.Type = j.Type, f.isDeleted = j.IsDeleted IN ('True', '1');
  SET RETURN_VALUE = IF(EXISTS (SELECT 1 FROM Folders f JOIN JSON_TABLE(FolderTableParameter, '$[*]' COLUMNS(FolderID INT PATH '$.FolderID')) j ON j.FolderID = f.FolderID), 1, 0);
  IF RETURN_VALUE = 1 AND FolderProducts_TableParameter IS NOT NULL THEN
    CALL UpdateFolderProducts(FolderProducts_TableParameter, @rv);
  END IF;
END //

CREATE PROCEDURE DeleteFolder(IN FolderID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Folders f SET f.isDeleted = 1 WHERE f.FolderID = FolderID AND f.isDeleted = 0;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE CreateObjectChange(IN historyID CHAR(36), IN userID INT, IN methodCalled VARCHAR(10), IN WSPath VARCHAR(500), IN WSRawURL VARCHAR(1000),
  IN WSQueryString VARCHAR(1000), IN columnIDTitle VARCHAR(100), IN columnIDValue VARCHAR(100), IN object VARCHAR(100), IN serializedJSONRequest LONGTEXT,
  IN ActionType VARCHAR(20), OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO ObjectChangeHistory (HistoryID, LogDate, UserID, MethodCalled, WSPath, WSRawURL, WSQueryString, ColumnIDTitle, ColumnIDValue, Object, SerializedJSONRequest, ActionType)
  VALUES (historyID, NOW(), userID, methodCalled, WSPath, WSRawURL, WSQueryString, columnIDTitle, columnIDValue, object, serializedJSONRequest, ActionType);
END //

CREATE PROCEDURE GetObjectChangeHistory(IN LogDate DATETIME, IN WSPath VARCHAR(500), IN MethodType VARCHAR(10), IN UserID INT, IN PageSize INT, IN PageIndex INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE Skip INT DEFAULT (PageIndex - 1) * PageSize;
  SELECT h.LogDate, h.SerializedJSONRequest, h.WSPath, h.UserID, h.MethodCalled, h.ActionType, CAST(COUNT(*) OVER () AS SIGNED) AS TotalItemsCount,
         u.Username AS UserName, u.CompanyName AS UsersCompanyName, c.Name AS CustomerName
  FROM ObjectChangeHistory h
  LEFT JOIN Users u ON u.UserID = h.UserID
  LEFT JOIN Customers c ON c.CustomerID = u.CustomerID
  WHERE DATE(h.LogDate) = DATE(LogDate)
    AND (WSPath IS NULL OR h.WSPath LIKE CONCAT(WSPath, '%'))
    AND (MethodType IS NULL OR h.MethodCalled = MethodType)
    AND (UserID IS NULL OR h.UserID = UserID)
  ORDER BY h.LogDate DESC
  LIMIT Skip, PageSize;
END //

CREATE PROCEDURE CreateNewsLetterSubscription(IN Name VARCHAR(255), IN Email VARCHAR(255), IN PhoneNumber VARCHAR(50), IN CustomerID INT, IN CompanyName VARCHAR(255),
  OUT NewsSubscriptionId INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO NewsLetterSubscriptions (Name, Email, PhoneNumber, CustomerID, CompanyName, Subscription, CreationDate)
  VALUES (Name, Email, PhoneNumber, CustomerID, CompanyName, 1, NOW());
  SET NewsSubscriptionId = LAST_INSERT_ID();
END //

CREATE PROCEDURE GetEmailsforNewsLetters(IN CustomerID INT, IN Subscription BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  SELECT n.Email FROM NewsLetterSubscriptions n
  WHERE (CustomerID IS NULL OR n.CustomerID = CustomerID) AND (Subscription IS NULL OR n.Subscription = Subscription)
  ORDER BY n.NewsLetterID;
END //

CREATE PROCEDURE UpdateNewsLetterSubscription(IN Email VARCHAR(255), IN CustomerID INT, IN Subscription BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  UPDATE NewsLetterSubscriptions n SET n.Subscription = Subscription WHERE n.Email = Email AND n.CustomerID = CustomerID;
  SET RETURN_VALUE = IF(EXISTS (SELECT 1 FROM NewsLetterSubscriptions n WHERE n.Email = Email AND n.CustomerID = CustomerID), 1, 0);
END //

CREATE PROCEDURE GetProductUnits(IN ProductUnitID INT, IN LanguageCode VARCHAR(10), IN IncludeDeleted BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  SELECT u.ProductUnitID FROM ProductUnits u
  WHERE (ProductUnitID IS NULL OR u.ProductUnitID = ProductUnitID) AND (IFNULL(IncludeDeleted, 0) = 1 OR u.isDeleted = 0)
  ORDER BY u.ProductUnitID;
  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID JOIN ProductUnits u ON u.ProductUnitID = t.ObjectID
  WHERE t.ObjectType = 'ProductUnits' AND (LanguageCode IS NULL OR l.Code = LanguageCode)
    AND (ProductUnitID IS NULL OR u.ProductUnitID = ProductUnitID) AND (IFNULL(IncludeDeleted, 0) = 1 OR u.isDeleted = 0);
END //

CREATE FUNCTION ProductUnitNameTaken(ProductUnitID INT, TranslationsTableParameter LONGTEXT) RETURNS BOOLEAN
RETURN EXISTS (
  SELECT 1 FROM JSON_TABLE(TranslationsTableParameter, '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID', LanguageCode VARCHAR(10) PATH '$.LanguageCode',
       PropertyName VARCHAR(50) PATH '$.PropertyName', PropertyValue LONGTEXT PATH '$.PropertyValue', Action VARCHAR(20) PATH '$.Action')) j
  LEFT JOIN Languages l ON l.Code = j.LanguageCode
  JOIN Translations t ON t.ObjectType = 'ProductUnits' AND t.PropertyName = j.PropertyName AND t.PropertyValue = j.PropertyValue
    AND t.LanguageID = IFNULL(j.LanguageID, l.LanguageID) AND t.ObjectID <> IFNULL(ProductUnitID, 0)
  JOIN ProductUnits u ON u.ProductUnitID = t.ObjectID AND u.isDeleted = 0
  WHERE j.PropertyName = 'ProductUnitName' AND IFNULL(j.Action, '') <> 'delete') //

CREATE PROCEDURE CreateProductUnit(IN TranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  IF ProductUnitNameTaken(NULL, TranslationsTableParameter) THEN
    SET RETURN_VALUE = -1;
  ELSE
    INSERT INTO ProductUnits (isDeleted) VALUES (0);
    CALL SaveObjectTranslations('ProductUnits', LAST_INSERT_ID(), TranslationsTableParameter, @rv);
    SET RETURN_VALUE = 0;
  END IF;
END //

CREATE PROCEDURE UpdateProductUnit(IN ProductUnitID INT, IN TranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM ProductUnits u WHERE u.ProductUnitID = ProductUnitID AND u.isDeleted = 0) THEN
    SET RETURN_VALUE = -2;
  ELSEIF ProductUnitNameTaken(ProductUnitID, TranslationsTableParameter) THEN
    SET RETURN_VALUE = -1;
  ELSE
    CALL SaveObjectTranslations('ProductUnits', ProductUnitID, TranslationsTableParameter, @rv);
    SET RETURN_VALUE = 0;
  END IF;
END //

CREATE PROCEDURE DeleteProductUnit(IN ProductUnitID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE ProductUnits u SET u.isDeleted = 1 WHERE u.ProductUnitID = ProductUnitID AND u.isDeleted = 0;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE CreateBrand(IN BrandName VARCHAR(255), IN BrandDescription LONGTEXT, IN IsActive BOOLEAN, IN IsUpdate CHAR(1), IN Image VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  DECLARE Found BOOLEAN DEFAULT EXISTS (SELECT 1 FROM Brands b WHERE b.Name = BrandName);
  IF IFNULL(IsUpdate, '') = '1' THEN
    IF Found THEN
      UPDATE Brands b SET b.Description = BrandDescription, b.IsActive = IFNULL(IsActive, 1), b.ImageName = Image WHERE b.Name = BrandName;
      SELECT 3;
    ELSE
      SELECT 2;
    END IF;
  ELSEIF Found THEN
    SELECT 4;
  ELSE
    INSERT INTO Brands (Name, Description, IsActive, ImageName) VALUES (BrandName, BrandDescription, IFNULL(IsActive, 1), Image);
    SELECT 1;
  END IF;
END //

CREATE PROCEDURE GetBrands(IN PageIndex INT, IN PageSize INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vSize INT DEFAULT IFNULL(PageSize, 20);
  DECLARE vSkip INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 20);
  SELECT b.BrandId, b.Name, b.Description, b.IsActive, b.ImageName FROM Brands b ORDER BY b.Name, b.BrandId
  LIMIT vSize OFFSET vSkip;
END //

CREATE PROCEDURE GetBrand(IN BrandId INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT b.BrandId, b.Name, b.Description, b.IsActive, b.ImageName FROM Brands b WHERE b.BrandId = BrandId;
END //

CREATE PROCEDURE GetBrandCount(IN UserId INT, IN CustomerId INT, OUT RETURN_VALUE INT)
BEGIN
  -- unread: UserId (a shop's brand counts are the same for each of its users)
  SELECT b.BrandId, b.Name, CAST(COUNT(p.ProductID) AS SIGNED) AS BrandCount
  FROM Brands b LEFT JOIN Products p ON p.BrandId = b.BrandId AND p.isDeleted = 0
    AND (IFNULL(CustomerId, 0) = 0 OR EXISTS (SELECT 1 FROM Customers_Products cp WHERE cp.ProductID = p.ProductID AND cp.CustomerID = CustomerId AND cp.IsPublished = 1))
  WHERE b.IsActive = 1
  GROUP BY b.BrandId, b.Name
  ORDER BY b.Name;
END //

CREATE PROCEDURE GetProductAdditionalCostTypes(IN LanguageCode VARCHAR(10), IN NoKg BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  SELECT a.ProductAdditionalCostTypeID, a.Code, t.PropertyValue AS ProductAdditionalCostTypeName
  FROM ProductAdditionalCostTypes a
  LEFT JOIN Languages l ON l.Code = LanguageCode
  LEFT JOIN Translations t ON t.ObjectType = 'ProductAdditionalCostTypes' AND t.ObjectID = a.ProductAdditionalCostTypeID
    AND t.LanguageID = l.LanguageID AND t.PropertyName = 'ProductAdditionalCostTypeName'
  WHERE IFNULL(NoKg, 0) = 0 OR a.Code <> 'PerKg'
  ORDER BY a.ProductAdditionalCostTypeID;
END //

DELIMITER ;
