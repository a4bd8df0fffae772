-- Sign-in and session procedures.
DROP PROCEDURE IF EXISTS Login_Get_By_EmployeeId_4_App_Authentication;
DELIMITER //
-- "EmployeeId|LoginId" of the employee's login, from which the daily session is computed.
CREATE PROCEDURE Login_Get_By_EmployeeId_4_App_Authentication(IN EmployeeId BIGINT)
BEGIN
    SELECT CONCAT(l.EmployeeId, '|', l.LoginId) FROM Login l WHERE l.EmployeeId = EmployeeId;
END //
DELIMITER ;
