-- Procedures of the reference data: languages, payment types.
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

DELIMITER ;
