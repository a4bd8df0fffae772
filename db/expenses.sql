-- Expenses and their approval: the types of expense, an employee's claim of a plan's expenses (TourPlanExpense,
-- tours_v2.sql, whose approval columns are added there), the other expenses (receipts) of a plan
-- (TourPlanOtherExpense, tours.sql), the monthly totals and the parent's approval of a claim.

CREATE TABLE IF NOT EXISTS ExpenseTypeMaster (
    ExpenseTypeId INT AUTO_INCREMENT PRIMARY KEY,
    ExpenseTypeName VARCHAR(100) NOT NULL,
    Status BOOL NOT NULL DEFAULT 1
);

DROP PROCEDURE IF EXISTS ExpenseTypeMaster_Get;
DROP PROCEDURE IF EXISTS TourPlan_OtherExpense_Get;
DROP PROCEDURE IF EXISTS TourPlan_OtherExpense_Save_From_App;
DROP PROCEDURE IF EXISTS TourPlan_OtherExpense_Delete;
DROP PROCEDURE IF EXISTS TourPlan_OtherExpense_ApproveUpdate_Other_Expense;
DROP PROCEDURE IF EXISTS TourPlan_Expense_Save;
DROP PROCEDURE IF EXISTS TourPlan_Expense_Approved_From_App;
DROP PROCEDURE IF EXISTS TourPlan_Expense_get_By_TourplanId_v2;
DROP PROCEDURE IF EXISTS TourPlan_Get_By_RM_From_BMID_TourMonthYear_v2_BM;
DROP PROCEDURE IF EXISTS TourPlan_Get_By_RM_From_BMID_TourMonthYear_v2_BM_New_1;
DROP PROCEDURE IF EXISTS TourPlan_Get_Total_Expenses_Monthwise_By_BM;
DROP PROCEDURE IF EXISTS TourPlan_Get_TotalOtherExpenses_Monthwise_By_BM;
DROP PROCEDURE IF EXISTS Offline_Field_Expenses_By_BM;
DROP PROCEDURE IF EXISTS EmployeeMaster_Get_ISGPSStatus_By_EmployeeId;
DELIMITER //

-- ===================== Types of expense and the other expenses of a plan =====================
-- ExpenseTypeId 0: every type; another id: that one.
CREATE PROCEDURE ExpenseTypeMaster_Get(IN ExpenseTypeId INT)
BEGIN
    SELECT x.ExpenseTypeId, x.ExpenseTypeName, x.Status FROM ExpenseTypeMaster x
    WHERE IFNULL(ExpenseTypeId, 0) = 0 OR x.ExpenseTypeId = ExpenseTypeId
    ORDER BY x.ExpenseTypeName;
END //

CREATE PROCEDURE TourPlan_OtherExpense_Get(IN TourPlanOtherExpenseId BIGINT)
BEGIN
    SELECT o.TourPlanOtherExpenseId, o.TourPlanId, o.ExpenseTypeId, x.ExpenseTypeName, o.RecieptNo, o.ExpenseAmount,
           o.ApprovedAmount, o.Remark, o.ExpenseRecieptImageName, o.TravelType, o.TravelMode, o.CreatedDateTime
    FROM TourPlanOtherExpense o
    LEFT JOIN ExpenseTypeMaster x ON x.ExpenseTypeId = o.ExpenseTypeId
    WHERE o.TourPlanOtherExpenseId = TourPlanOtherExpenseId;
END //

-- TourPlanOtherExpenseId 0 adds an expense, another id updates that one (its receipt image kept when none is sent);
-- returns the expense's id.
CREATE PROCEDURE TourPlan_OtherExpense_Save_From_App(IN TourPlanOtherExpenseId BIGINT, IN TourPlanId BIGINT, IN ExpenseTypeId INT,
    IN RecieptNo VARCHAR(100), IN ExpenseAmount DECIMAL(18,2), IN Remark VARCHAR(500), IN ExpenseRecieptImageName VARCHAR(300),
    IN TravelType VARCHAR(100), IN TravelMode VARCHAR(100))
BEGIN
    IF IFNULL(TourPlanOtherExpenseId, 0) = 0 THEN
        INSERT INTO TourPlanOtherExpense (TourPlanId, ExpenseTypeId, RecieptNo, ExpenseAmount, Remark, ExpenseRecieptImageName, TravelType, TravelMode)
        VALUES (TourPlanId, ExpenseTypeId, RecieptNo, ExpenseAmount, Remark, ExpenseRecieptImageName, TravelType, TravelMode);
        SELECT LAST_INSERT_ID();
    ELSE
        UPDATE TourPlanOtherExpense o SET o.TourPlanId = TourPlanId, o.ExpenseTypeId = ExpenseTypeId, o.RecieptNo = RecieptNo,
            o.ExpenseAmount = ExpenseAmount, o.Remark = Remark,
            o.ExpenseRecieptImageName = IF(IFNULL(ExpenseRecieptImageName, '') = '', o.ExpenseRecieptImageName, ExpenseRecieptImageName),
            o.TravelType = TravelType, o.TravelMode = TravelMode
        WHERE o.TourPlanOtherExpenseId = TourPlanOtherExpenseId;
        SELECT TourPlanOtherExpenseId;
    END IF;
END //

CREATE PROCEDURE TourPlan_OtherExpense_Delete(IN TourPlanOtherExpenseId BIGINT)
BEGIN
    DELETE FROM TourPlanOtherExpense WHERE TourPlanOtherExpense.TourPlanOtherExpenseId = TourPlanOtherExpenseId;
    SELECT ROW_COUNT();
END //

-- The parent's approved amount of one other expense.
CREATE PROCEDURE TourPlan_OtherExpense_ApproveUpdate_Other_Expense(IN TourplanOtherExpanseId BIGINT, IN ExpenseApprovedAmount DECIMAL(18,2))
BEGIN
    UPDATE TourPlanOtherExpense o SET o.ApprovedAmount = ExpenseApprovedAmount WHERE o.TourPlanOtherExpenseId = TourplanOtherExpanseId;
END //

-- ===================== An employee's claim of a plan's expenses and its approval =====================
-- TourplanExpenseId 0 adds a claim, another id updates that one; returns the claim's id.
CREATE PROCEDURE TourPlan_Expense_Save(IN TourplanExpenseId BIGINT, IN EmployeeId BIGINT, IN TourPlanId BIGINT, IN TotalExpense DECIMAL(18,2),
    IN IsClaimed BOOL, IN DailyAllowance DECIMAL(18,2), IN Fare DECIMAL(18,2))
BEGIN
    IF IFNULL(TourplanExpenseId, 0) = 0 THEN
        INSERT INTO TourPlanExpense (EmployeeId, TourPlanId, TotalExpense, IsClaimed, DailyAllowance, Fare)
        VALUES (EmployeeId, TourPlanId, TotalExpense, IsClaimed, DailyAllowance, Fare);
        SELECT LAST_INSERT_ID();
    ELSE
        UPDATE TourPlanExpense e SET e.EmployeeId = EmployeeId, e.TourPlanId = TourPlanId, e.TotalExpense = TotalExpense,
            e.IsClaimed = IsClaimed, e.DailyAllowance = DailyAllowance, e.Fare = Fare
        WHERE e.TourplanExpenseId = TourplanExpenseId;
        SELECT TourplanExpenseId;
    END IF;
END //

-- The parent (ApprovedBy) approves (1) or rejects (2) the employee's claim of the plan, with the daily allowance it allows.
CREATE PROCEDURE TourPlan_Expense_Approved_From_App(IN EmployeeId BIGINT, IN TourPlanId BIGINT, IN ApprovedAmount DECIMAL(18,2),
    IN ApprovedBy BIGINT, IN Remark VARCHAR(500), IN IsApproved INT)
BEGIN
    UPDATE TourPlanExpense e SET e.IsApproved = IsApproved, e.ApprovedAmount = ApprovedAmount, e.ApprovedBy = ApprovedBy,
        e.ApprovalRemark = Remark
    WHERE e.EmployeeId = EmployeeId AND e.TourPlanId = TourPlanId;
END //

-- The employee's claim of the plan.
CREATE PROCEDURE TourPlan_Expense_get_By_TourplanId_v2(IN TourPlanId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT e.TourplanExpenseId, e.EmployeeId, e.TourPlanId, e.TotalExpense, e.IsClaimed, e.IsApproved, e.DailyAllowance, e.Fare
    FROM TourPlanExpense e
    WHERE e.TourPlanId = TourPlanId AND e.EmployeeId = EmployeeId
    ORDER BY e.TourplanExpenseId DESC;
END //

-- ===================== A plan's execution (v2) =====================
-- TourPlan_Detail_Get_IsMeetingFinish_4_ClaimExpense_v2 and Tour_Travel_Details_Get_By_DateTime_And_EmployeeId_v2
-- are in territory.sql.
-- The fare the employee claimed for the plan and the kilometres travelled on its visits (one row).
CREATE PROCEDURE Offline_Field_Expenses_By_BM(IN TourPlanId BIGINT, IN EmployeeId BIGINT)
BEGIN
    SELECT IFNULL((SELECT e.Fare FROM TourPlanExpense e WHERE e.TourPlanId = TourPlanId AND e.EmployeeId = EmployeeId
                   ORDER BY e.TourplanExpenseId DESC LIMIT 1), 0) AS Fare,
           IFNULL((SELECT SUM(vd.KMTravelled) FROM VisitDetail vd
                   JOIN TourPlanDetail d ON d.TourPlanDetailId = vd.TourPlanDetailId
                   WHERE d.TourPlanId = TourPlanId AND vd.EmployeeId = EmployeeId), 0) AS DistanceInKM;
END //

CREATE PROCEDURE EmployeeMaster_Get_ISGPSStatus_By_EmployeeId(IN EmployeeId BIGINT)
BEGIN
    SELECT e.IsGPSEnable AS IsGpsEnable FROM EmployeeMaster e WHERE e.EmployeeId = EmployeeId;
END //

-- ===================== A month of plans and their expenses (v2) =====================
-- The employee's plans of the month, with the employee's partners, the other field work or market, and the claim's state.
CREATE PROCEDURE TourPlan_Get_By_RM_From_BMID_TourMonthYear_v2_BM(IN EmployeeId BIGINT, IN TourPlanMonth INT, IN TourPlanYear INT)
BEGIN
    SELECT t.TourPlanId, t.TourPlanName, t.TourPlanDate,
           (SELECT COUNT(*) FROM TourPlanDetailEmployee x WHERE x.TourPlanId = t.TourPlanId AND x.EmployeeId = te.EmployeeId) AS BusinessPartnerCount,
           t.TourPlanType, o.OtherFieldWorkName, t.OtherFieldWorkRemark, m.TerritoryMarketName AS MarketName,
           CASE WHEN c.TourplanExpenseId IS NULL OR c.IsClaimed = 0 THEN 'UnClaimed'
                WHEN c.IsApproved = 1 THEN 'Claimed & Approved'
                WHEN c.IsApproved = 2 THEN 'Claimed & Rejected'
                ELSE 'Claimed' END AS ClaimStatus
    FROM TourPlanEmployee te
    JOIN TourPlan t ON t.TourPlanId = te.TourPlanId
    LEFT JOIN OtherFieldWork o ON o.OtherFieldWorkId = t.OtherFieldWorkId
    LEFT JOIN TerritoryMarketDetail m ON m.TerritoryMarketDetailId = t.TerritoryMarketDetailId
    LEFT JOIN TourPlanExpense c ON c.TourplanExpenseId = (SELECT MAX(c2.TourplanExpenseId) FROM TourPlanExpense c2
                                                          WHERE c2.TourPlanId = t.TourPlanId AND c2.EmployeeId = te.EmployeeId)
    WHERE te.EmployeeId = EmployeeId AND MONTH(t.TourPlanDate) = TourPlanMonth AND YEAR(t.TourPlanDate) = TourPlanYear
    ORDER BY t.TourPlanDate, t.TourPlanId;
END //

-- A BM's plans of the month, as the RM looks for claims to approve.
CREATE PROCEDURE TourPlan_Get_By_RM_From_BMID_TourMonthYear_v2_BM_New_1(IN EmployeeId BIGINT, IN TourPlanMonth INT, IN TourPlanYear INT)
BEGIN
    SELECT t.TourPlanId, t.TourPlanName, t.TourPlanDate,
           (SELECT COUNT(*) FROM TourPlanDetailEmployee x WHERE x.TourPlanId = t.TourPlanId AND x.EmployeeId = te.EmployeeId) AS BPCount
    FROM TourPlanEmployee te
    JOIN TourPlan t ON t.TourPlanId = te.TourPlanId
    WHERE te.EmployeeId = EmployeeId AND MONTH(t.TourPlanDate) = TourPlanMonth AND YEAR(t.TourPlanDate) = TourPlanYear
    ORDER BY t.TourPlanDate, t.TourPlanId;
END //

-- What the employee claimed for the plans of the month.
CREATE PROCEDURE TourPlan_Get_Total_Expenses_Monthwise_By_BM(IN EmployeeId BIGINT, IN TourPlanMonth INT, IN TourPlanYear INT)
BEGIN
    SELECT IFNULL(SUM(e.TotalExpense), 0) AS TotalExpense, IFNULL(SUM(e.Fare), 0) AS TotalFare,
           IFNULL(SUM(e.DailyAllowance), 0) AS TotalDailyAllowance
    FROM TourPlanExpense e
    JOIN TourPlan t ON t.TourPlanId = e.TourPlanId
    WHERE e.EmployeeId = EmployeeId AND e.IsClaimed = 1 AND MONTH(t.TourPlanDate) = TourPlanMonth AND YEAR(t.TourPlanDate) = TourPlanYear;
END //

-- The approved amounts of the other expenses of the employee's plans of the month.
CREATE PROCEDURE TourPlan_Get_TotalOtherExpenses_Monthwise_By_BM(IN EmployeeId BIGINT, IN TourPlanMonth INT, IN TourPlanYear INT)
BEGIN
    SELECT IFNULL(SUM(o.ApprovedAmount), 0) AS TotalOtherExpense
    FROM TourPlanOtherExpense o
    JOIN TourPlan t ON t.TourPlanId = o.TourPlanId
    WHERE MONTH(t.TourPlanDate) = TourPlanMonth AND YEAR(t.TourPlanDate) = TourPlanYear
      AND EXISTS (SELECT 1 FROM TourPlanEmployee te WHERE te.TourPlanId = t.TourPlanId AND te.EmployeeId = EmployeeId);
END //
DELIMITER ;
