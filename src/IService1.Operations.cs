/*
 * Declares the HTTP operations of the IService1 service contract. Each member is a WCF operation
 * reached by a POST to one literal path segment that matches its method name, and no template has
 * a variable. Each member takes one string, bound from the request body in the default bare style
 * as a JSON string value. Each returns one string that the host writes back as a JSON string
 * value, so any structured data travels as escaped text inside those strings. Templates and
 * operation names must stay unique, because the host refuses duplicates when it opens.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace SynoLia
{
    public partial interface IService1
    {
        /// <summary>
        /// Every member below repeats this pattern. OperationContract exposes the method, and
        /// WebInvoke sets the POST verb, JSON in both directions and a route that is a plain
        /// literal. The template has no braced variable, so nothing is read from the URL and all
        /// input arrives in the body as requestData.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Create_Password_For_FirstTime")]
        string Create_Password_For_FirstTime(string requestData);

        /// <summary>
        /// In the default bare body style a method can bind only one body parameter, so each member
        /// takes a single string. A second parameter here, or on any member of this contract, makes
        /// the host reject the contract at startup unless BodyStyle is set to a wrapped style.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "ForgotPassword_By_Employee_Send_Email")]
        string ForgotPassword_By_Employee_Send_Email(string requestData);

        /// <summary>
        /// Differs from the employee route above only in its literal. Literal segments are matched
        /// whole, so a POST to either path reaches only its own method, whatever the declaration
        /// order.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "ForgotPassword_By_Retailer_Send_Email")]
        string ForgotPassword_By_Retailer_Send_Email(string requestData);

        /// <summary>
        /// The string result is written as a JSON string value. If the method returns the text
        /// {"Id":1}, the caller receives "{\"Id\":1}" and must parse twice: once to unwrap the
        /// string and once to read its content.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Master_Category")]
        string Master_Category(string requestData);

        /// <summary>
        /// Separate from BP_Master_CustomerType further down. The template text alone picks the
        /// operation and the two literals differ, so each keeps its own handler and a change to one
        /// leaves the other as it is.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Master_CustomerType")]
        string Master_CustomerType(string requestData);

        /// <summary>
        /// The body is read as one JSON string value, so a caller quotes and escapes its payload.
        /// It posts "{\"k\":1}" rather than the bare object {"k":1}, which the JSON serializer
        /// cannot read into a string.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "ValidateLogin_Check_Employee_FirstTime_Login")]
        string ValidateLogin_Check_Employee_FirstTime_Login(string requestData);

        /// <summary>
        /// A body of JSON null reaches the method as a null requestData, so null is a possible
        /// input alongside empty or malformed text. The same binding applies to every member of
        /// this contract.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Validate_Employee_Login")]
        string Validate_Employee_Login(string requestData);

        /// <summary>
        /// The _4_FieldVisit and _All routes that follow begin with the same text. Matching
        /// compares the whole segment rather than a prefix, so none of the three can take a call
        /// meant for another.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BusinessPartner_Get_List")]
        string BusinessPartner_Get_List(string requestData);

        /// <summary>
        /// The 4 is literal route text, not a value. A URI template variable needs braces, so this
        /// path matches only when posted exactly as written, and the digit carries no data.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BusinessPartner_Get_List_4_FieldVisit")]
        string BusinessPartner_Get_List_4_FieldVisit(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BusinessPartner_Get_List_All")]
        string BusinessPartner_Get_List_All(string requestData);

        /// <summary>
        /// Every template here sets Method to POST. A GET or any other verb on this path is refused
        /// by the web host with a method-not-allowed response before any method runs.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BusinessPartner_Save_Via_App")]
        string BusinessPartner_Save_Via_App(string requestData);

        /// <summary>
        /// The RM_ route two members down repeats this name behind a prefix but is its own
        /// operation with its own literal. Editing this signature or attribute does not change it.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_Direct_Order_Placed_Via_APP_4_BPartner")]
        string Employee_Direct_Order_Placed_Via_APP_4_BPartner(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_List_Get_By_ParentEmployeeId_ZM")]
        string Employee_List_Get_By_ParentEmployeeId_ZM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "RM_Employee_Direct_Order_Placed_Via_APP_4_BPartner")]
        string RM_Employee_Direct_Order_Placed_Via_APP_4_BPartner(string requestData);

        /// <summary>
        /// The id named in the method is not part of the URL. The template has no variable, so the
        /// id can only travel inside the requestData string, which must be parsed by whatever
        /// handles it.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Delete_By_TourPlanId")]
        string TourPlan_Delete_By_TourPlanId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Get_List_By_EmployeeId")]
        string TourPlan_Get_List_By_EmployeeId(string requestData);

        /// <summary>
        /// Both keys in the name still arrive through the one requestData string. A _v2 route with
        /// the same stem is declared later, and both can be reached at the same time.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Get_List_By_EmployeeId_N_TourPlanDate")]
        string TourPlan_Get_List_By_EmployeeId_N_TourPlanDate(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Get_List_By_TourPlanId")]
        string TourPlan_Get_List_By_TourPlanId(string requestData);

        /// <summary>
        /// A _v2 counterpart with identical attributes appears later, and the two routes are live
        /// side by side. A change in behaviour has to be made to whichever route each client calls,
        /// or to both.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Save_4_Deviation")]
        string TourPlan_Save_4_Deviation(string requestData);

        /// <summary>
        /// The contract declares no structure beyond one string for the request and one for the
        /// reply. The shape of requestData for this route is therefore not fixed by the service
        /// metadata.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_Pop_Message_Status")]
        string Employee_Pop_Message_Status(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Notification_Details")]
        string Get_Notification_Details(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Patch_By_EmployeeId")]
        string Get_Patch_By_EmployeeId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Visit_Information_By_Parent")]
        string Get_Visit_Information_By_Parent(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Notification_Status_Update")]
        string Notification_Status_Update(string requestData);

        /// <summary>
        /// The _By_Parent route declared later extends this literal. Segments match in full, so the
        /// longer route never takes calls meant for this one, and the reverse holds too.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Offline_Territory_Marketwise_Get_Filter")]
        string Offline_Territory_Marketwise_Get_Filter(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Offline_Territory_Market_Detail")]
        string Get_Offline_Territory_Market_Detail(string requestData);

        /// <summary>
        /// Shares its stem with Get_Offline_Territory_Market_Detail two members up. The _Get_By_RM
        /// tail makes it a different template, so either one can be changed alone.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Offline_Territory_Market_Detail_Get_By_RM")]
        string Get_Offline_Territory_Market_Detail_Get_By_RM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Offline_TerritoryBreakUp_Type_ApproveStatus_RM")]
        string Offline_TerritoryBreakUp_Type_ApproveStatus_RM(string requestData);

        /// <summary>
        /// One of four routes on the Offline_Territory_Breakup_Master stem; the other three end in
        /// _Delete, _Update and _save and are declared later. Each is matched as its own literal
        /// exactly as written.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Offline_Territory_Breakup_Master_Approved_Status")]
        string Offline_Territory_Breakup_Master_Approved_Status(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Offline_Territory_Market_Detail_Delete")]
        string Offline_Territory_Market_Detail_Delete(string requestData);

        /// <summary>
        /// Shares a stem with the _Delete route just above. As with every member, the record a call
        /// targets can only be named inside requestData, never in the path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Offline_Territory_Market_Detail_Save")]
        string Offline_Territory_Market_Detail_Save(string requestData);

        /// <summary>
        /// The template repeats the method name character for character. Renaming only the method
        /// changes the operation name in metadata but keeps this URL, and editing only the template
        /// moves the URL clients post to.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId")]
        string Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId(string requestData);

        /// <summary>
        /// A _v2 route with the same stem follows later as an independent operation. The two
        /// literals must stay distinct, or the host fails when it builds its route table.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_Monthly_Approval_Rejection_Commit_By_ParentEmployeeId")]
        string Employee_TourPlan_Monthly_Approval_Rejection_Commit_By_ParentEmployeeId(string requestData);

        /// <summary>
        /// TourPlan_Approval_Save_By_RM_v2 is declared further down as its own route. The v2 suffix
        /// is part of the literal, and a client picks a version only through the path it posts to.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Approval_Save_By_RM")]
        string TourPlan_Approval_Save_By_RM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Search_By_RM_4_TourPlanApproval")]
        string TourPlan_Search_By_RM_4_TourPlanApproval(string requestData);

        /// <summary>
        /// Two more routes extend this literal, one ending _v2 and one ending _v2_ZM. All three are
        /// matched on their own, and none takes behaviour from another through the contract.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Search_By_RM_From_BMId_N_TourDate")]
        string TourPlan_Search_By_RM_From_BMId_N_TourDate(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "FeedBack_Details_Save")]
        string FeedBack_Details_Save(string requestData);

        /// <summary>
        /// A _HeadQuater variant of this stem follows later. The longer literal is a different
        /// segment, so a call to this path never reaches it.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Offline_TerritoryBreakUp_Type_Fare_By_Parent")]
        string Get_Offline_TerritoryBreakUp_Type_Fare_By_Parent(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "OtherFieldWork_Get")]
        string OtherFieldWork_Get(string requestData);

        /// <summary>
        /// Five more routes begin with TourPlan_Search_BusinessPartner: ones ending
        /// _By_Parent_HeadQuater, _v2, _4_RMZM and _Advanced, plus one with no suffix. Each is a
        /// separate operation with its own literal.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Search_BusinessPartner_By_Parent")]
        string TourPlan_Search_BusinessPartner_By_Parent(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TravelType_Get")]
        string TravelType_Get(string requestData);

        /// <summary>
        /// A later route swaps the ParentEmployeeId tail for ParentHeadQuater. The literals differ
        /// only in that tail, which is enough for the host to dispatch them apart.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "offline_BusinessPartnerAreaName_Get_By_ParentEmployeeId")]
        string offline_BusinessPartnerAreaName_Get_By_ParentEmployeeId(string requestData);

        /// <summary>
        /// This route and TourPlan_Save_From_FieldVisit just below both have _v2 counterparts near
        /// the end, and each pair runs side by side.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Save_Existing_BusinessPartner_List_From_FieldVisit")]
        string TourPlan_Save_Existing_BusinessPartner_List_From_FieldVisit(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Save_From_FieldVisit")]
        string TourPlan_Save_From_FieldVisit(string requestData);

        /// <summary>
        /// VisitDetail_Save, VisitDetail_Save_4_APP and VisitDetail_Save_4_APP_v2 are three routes
        /// on one stem. Whole-segment matching keeps each call on its own method.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "VisitDetail_Save")]
        string VisitDetail_Save(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "VisitDetail_Save_4_APP")]
        string VisitDetail_Save_4_APP(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Visit_Get_By_EmployeeId")]
        string Visit_Get_By_EmployeeId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Visit_Save")]
        string Visit_Save(string requestData);

        /// <summary>
        /// The _v2 suffix is part of the literal, and no route without it is declared in this
        /// contract. A client must post the full text, _v2 included.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "RM_TourPlan_Update_v2")]
        string RM_TourPlan_Update_v2(string requestData);

        /// <summary>
        /// Counterpart of the same route without _v2 declared earlier. Both take and return a
        /// single string, so nothing in the contract tells their payloads apart; only the path
        /// does.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Get_List_By_EmployeeId_N_TourPlanDate_v2")]
        string TourPlan_Get_List_By_EmployeeId_N_TourPlanDate_v2(string requestData);

        /// <summary>
        /// Has the same shape as the TourPlan_Search_By_RM_By_TourDate_4_Edit routes declared
        /// later. The ZM here is literal text and is matched exactly as written.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Search_By_ZM_By_TourDate_4_Edit_v2")]
        string TourPlan_Search_By_ZM_By_TourDate_4_Edit_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "VisitDetail_Save_4_APP_v2")]
        string VisitDetail_Save_4_APP_v2(string requestData);

        /// <summary>
        /// Its _v2 counterpart is declared later, as is the counterpart of the route that follows.
        /// In both pairs the suffix alone separates the templates.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_Execution_Detail_by_TourPlanId")]
        string Employee_TourPlan_Execution_Detail_by_TourPlanId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_Search_by_MonthYear_4_ExpenseClaim")]
        string Employee_TourPlan_Search_by_MonthYear_4_ExpenseClaim(string requestData);

        /// <summary>
        /// TourPlan_Delete_By_RM_v2 follows later. Removing either template leaves clients of that
        /// path with no matching endpoint, while the other route keeps working.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Delete_By_RM")]
        string TourPlan_Delete_By_RM(string requestData);

        /// <summary>
        /// Three routes share this stem: this one, TourPlan_Save_By_RM_v2 and
        /// TourPlan_Save_By_RMZM, declared later. Only the literal decides which method handles a
        /// post.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Save_By_RM")]
        string TourPlan_Save_By_RM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Search_By_RM_By_TourDate_4_Edit")]
        string TourPlan_Search_By_RM_By_TourDate_4_Edit(string requestData);

        /// <summary>
        /// Paired with a _v2 route declared later, as is the month-and-year search two members
        /// down. The members of each pair have the same attributes and signature and differ only in
        /// route.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BM_Expense_Approval_Detail_By_TourPlanId_N_RM")]
        string BM_Expense_Approval_Detail_By_TourPlanId_N_RM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BM_Expense_Approval_Get_OtherExpense_List")]
        string BM_Expense_Approval_Get_OtherExpense_List(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BM_Expense_Approval_Search_Tour_By_MonthYear")]
        string BM_Expense_Approval_Search_Tour_By_MonthYear(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BM_Scan_For_JointFieldWork")]
        string BM_Scan_For_JointFieldWork(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BM_TourPlan_Approval_Commit_by_RM")]
        string BM_TourPlan_Approval_Commit_by_RM(string requestData);

        /// <summary>
        /// This route ends in _v2 and the next one adds _RM after it. No Filter route without v2 is
        /// declared here, so the v2 text is required in the path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BusinessPartner_Get_List_Filter_v2")]
        string BusinessPartner_Get_List_Filter_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BusinessPartner_Get_List_Filter_v2_RM")]
        string BusinessPartner_Get_List_Filter_v2_RM(string requestData);

        /// <summary>
        /// The literal is matched exactly as spelled, so clients must send this same spelling.
        /// Get_BM_Statictics just below shares the word and the same rule.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_BM_Calls_Statictics")]
        string Get_BM_Calls_Statictics(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_BM_Statictics")]
        string Get_BM_Statictics(string requestData);

        /// <summary>
        /// First of a group on the Offline_TerritoryStandardFareChart stem. Routes ending _Get_BM,
        /// _Get_RM, _Update, _delete_by_BM and _Save follow, and each is its own template.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Offline_TerritoryStandardFareChart_Approved_Status_BY_RM")]
        string Offline_TerritoryStandardFareChart_Approved_Status_BY_RM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Offline_TerritoryStandardFareChart_Get_BM")]
        string Offline_TerritoryStandardFareChart_Get_BM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Offline_TerritoryStandardFareChart_Get_RM")]
        string Offline_TerritoryStandardFareChart_Get_RM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Offline_TerritoryStandardFareChart_Update")]
        string Offline_TerritoryStandardFareChart_Update(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Offline_TerritoryStandardFareChart_delete_by_BM")]
        string Offline_TerritoryStandardFareChart_delete_by_BM(string requestData);

        /// <summary>
        /// The BP_Master_ routes here have the same shape as the Master_ routes near the end, which
        /// have similar tails. The BP_ prefix makes each a separate template, so the two sets can
        /// behave differently.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Master_ProductDetail_By_ProductId")]
        string BP_Master_ProductDetail_By_ProductId(string requestData);

        /// <summary>
        /// This literal and the later Master_ProductDetail route are each matched exactly as
        /// written. Each path must be posted with its own text.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Master_ProductDetail_By_categoty_subcategory_and_brand_Id")]
        string BP_Master_ProductDetail_By_categoty_subcategory_and_brand_Id(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Master_SubCategory_By_categoryId")]
        string BP_Master_SubCategory_By_categoryId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Product_Category_SubCategory_Brand_Filter")]
        string BP_Product_Category_SubCategory_Brand_Filter(string requestData);

        /// <summary>
        /// BP_Stockist_Get and Master_Stockist at the end are separate routes, and nothing in their
        /// names or templates links them.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Stockist_Get")]
        string BP_Stockist_Get(string requestData);

        /// <summary>
        /// Five templates begin with Get_Offline_TerritoryBreakUp_Type_Fare: this one, the
        /// _4_Parents and _New forms that follow, and the _By_Parent and _By_Parent_HeadQuater
        /// forms elsewhere. Each matches only its whole literal.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Offline_TerritoryBreakUp_Type_Fare")]
        string Get_Offline_TerritoryBreakUp_Type_Fare(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Offline_TerritoryBreakUp_Type_Fare_4_Parents")]
        string Get_Offline_TerritoryBreakUp_Type_Fare_4_Parents(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Offline_TerritoryBreakUp_Type_Fare_New")]
        string Get_Offline_TerritoryBreakUp_Type_Fare_New(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Offline_TerritoryMarketDetailGet_AllBusinessPartner_Detail")]
        string Offline_TerritoryMarketDetailGet_AllBusinessPartner_Detail(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Offline_TerritoryStandardFareChart_Save")]
        string Offline_TerritoryStandardFareChart_Save(string requestData);

        /// <summary>
        /// Differs from the earlier Offline_Territory_Market_Detail_ routes by one underscore
        /// (MarketDetail versus Market_Detail). That is enough to make them separate templates, so
        /// a client must use the exact form.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Offline_Territory_MarketDetail_Approved_Status")]
        string Offline_Territory_MarketDetail_Approved_Status(string requestData);

        /// <summary>
        /// The 10 is literal text, not a count read from the request, so posting to
        /// Get_11_Days_TourVisit_Statistics matches nothing. The same holds for the 1 and 5 in the
        /// _4_RM variants later.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_10_Days_TourVisit_Statistics")]
        string Get_10_Days_TourVisit_Statistics(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Offline_TerritoryBreakUp_Type_Fare_By_Parent_HeadQuater")]
        string Get_Offline_TerritoryBreakUp_Type_Fare_By_Parent_HeadQuater(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Order_InvoiceNo_Save")]
        string Order_InvoiceNo_Save(string requestData);

        /// <summary>
        /// A _HeadQuater form of the TourPlan_Search_BusinessPartner_By_Parent route declared
        /// earlier. Adding text to a literal creates a new endpoint, not a subpath.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Search_BusinessPartner_By_Parent_HeadQuater")]
        string TourPlan_Search_BusinessPartner_By_Parent_HeadQuater(string requestData);

        /// <summary>
        /// Get_Monthwise_TourVisit_Statistics_By_ZMRM follows. ZM is a prefix of ZMRM in the text,
        /// but whole-segment matching keeps the two routes apart.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Monthwise_TourVisit_Statistics_By_ZM")]
        string Get_Monthwise_TourVisit_Statistics_By_ZM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Monthwise_TourVisit_Statistics_By_ZMRM")]
        string Get_Monthwise_TourVisit_Statistics_By_ZMRM(string requestData);

        /// <summary>
        /// Three employee-list routes use this stem: the _ZM one earlier, this _4_NSM one, and
        /// Employee_List_Get_By_ParentEmployeeId with no suffix, declared later.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_List_Get_By_ParentEmployeeId_4_NSM")]
        string Employee_List_Get_By_ParentEmployeeId_4_NSM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Save_By_RMZM")]
        string TourPlan_Save_By_RMZM(string requestData);

        /// <summary>
        /// The same literal without _4_NSM is declared later. Both routes exist together and are
        /// dispatched by exact text.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Search_Employee_HeadQuater_Wise_4_NSM")]
        string TourPlan_Search_Employee_HeadQuater_Wise_4_NSM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "get_Distinct_BusinessPartner_Area_EmployeeWise_By_Parent")]
        string get_Distinct_BusinessPartner_Area_EmployeeWise_By_Parent(string requestData);

        /// <summary>
        /// Five v2 routes use this stem: this one and those ending _RM_NEW, _ZM_GET, _RM and
        /// _RM_GET below. Each needs a method of its own, because a WCF contract cannot hold two
        /// operations with the same name.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2")]
        string Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Delete_By_RM_v2")]
        string TourPlan_Delete_By_RM_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Search_BusinessPartner_v2")]
        string TourPlan_Search_BusinessPartner_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Search_By_RM_By_TourDate_4_Edit_v2")]
        string TourPlan_Search_By_RM_By_TourDate_4_Edit_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Search_By_RM_From_BMId_N_TourDate_v2")]
        string TourPlan_Search_By_RM_From_BMId_N_TourDate_v2(string requestData);

        /// <summary>
        /// BP_Master_City_By_StateId and Master_City_By_StateId near the end share a tail but are
        /// different literals. The BP_ prefix must be sent to reach this route.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Master_City_By_StateId")]
        string BP_Master_City_By_StateId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Master_CustomerType")]
        string BP_Master_CustomerType(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Master_State")]
        string BP_Master_State(string requestData);

        /// <summary>
        /// Has the same shape as Create_Password_For_FirstTime at the top of the contract. Both
        /// take and return a bare string, so only the route separates them.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Create_BusinessPartner_Password_For_FirstTime")]
        string Create_BusinessPartner_Password_For_FirstTime(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Product_Category_SubCategory_Brand_Filter")]
        string Product_Category_SubCategory_Brand_Filter(string requestData);

        /// <summary>
        /// The pair here matches the shape of ValidateLogin_Check_Employee_FirstTime_Login and
        /// Validate_Employee_Login near the top. All four are independent operations with their own
        /// literals.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "ValidateLogin_Check_BusinessPartner_FirstTime_Login")]
        string ValidateLogin_Check_BusinessPartner_FirstTime_Login(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Validate_BusinessPartner_Login")]
        string Validate_BusinessPartner_Login(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BusinessPartner_Delete_By_BusinessPartnerId")]
        string BusinessPartner_Delete_By_BusinessPartnerId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BusinessPartner_Get_BusinessAutoCode")]
        string BusinessPartner_Get_BusinessAutoCode(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BusinessPartner_Get_List_By_BusinessPartnerId")]
        string BusinessPartner_Get_List_By_BusinessPartnerId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BusinessPartner_Get_Pending_List_By_EmployeeId")]
        string BusinessPartner_Get_Pending_List_By_EmployeeId(string requestData);

        /// <summary>
        /// Get_HQ_Location and Set_HQ_Location below both use POST, so only their literals tell
        /// them apart. Neither URL carries a value.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_HQ_Location")]
        string Get_HQ_Location(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Set_HQ_Location")]
        string Set_HQ_Location(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_10_Days_TourVisit_Statistics_4_RM")]
        string Get_10_Days_TourVisit_Statistics_4_RM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_1_Days_TourVisit_Statistics_4_RM")]
        string Get_1_Days_TourVisit_Statistics_4_RM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_5_Days_TourVisit_Statistics_4_RM")]
        string Get_5_Days_TourVisit_Statistics_4_RM(string requestData);

        /// <summary>
        /// The NSM statistics routes that follow mix day counts and tails: 1_Days with _4_BM,
        /// 5_Days with _4_ZM, Monthwise with _4_RMBM, and 1_Days with _4_ZM_Wise_RM. Each
        /// combination is a fixed literal, not a path with parameters.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_1_Days_TourVisit_Statistics_By_NSM_4_BM")]
        string Get_1_Days_TourVisit_Statistics_By_NSM_4_BM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_5_Days_TourVisit_Statistics_By_NSM_4_ZM")]
        string Get_5_Days_TourVisit_Statistics_By_NSM_4_ZM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Monthwise_TourVisit_Statistics_By_NSM_4_RMBM")]
        string Get_Monthwise_TourVisit_Statistics_By_NSM_4_RMBM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_1_Days_TourVisit_Statistics_By_NSM_4_ZM_Wise_RM")]
        string Get_1_Days_TourVisit_Statistics_By_NSM_4_ZM_Wise_RM(string requestData);

        /// <summary>
        /// This route and Order_History_Product_By_OrderId later both end in By_OrderId but are
        /// unrelated templates. The OrderId named here still arrives only through requestData.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Order_Product_Detail_By_OrderId")]
        string Get_Order_Product_Detail_By_OrderId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_Travel_With_Parent")]
        string Employee_Travel_With_Parent(string requestData);

        /// <summary>
        /// Three Scheme_Get_Details routes start here, and BP_ and Special_ forms of the value
        /// routes come later. The prefixes make every one a separate path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Scheme_Get_Details_By_Amount_N_SpecialProduct")]
        string Scheme_Get_Details_By_Amount_N_SpecialProduct(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Scheme_Get_Details_By_Value")]
        string Scheme_Get_Details_By_Value(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Scheme_Get_Details_By_Value_Probability")]
        string Scheme_Get_Details_By_Value_Probability(string requestData);

        /// <summary>
        /// BM_Scheme_Type_GetList_4_Retailer_App near the end extends this literal and is a
        /// separate operation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BM_Scheme_Type_GetList")]
        string BM_Scheme_Type_GetList(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Order_Get_Via_APP")]
        string BP_Order_Get_Via_APP(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Order_Placed_Via_APP")]
        string BP_Order_Placed_Via_APP(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Scheme_Get_Details_By_Value")]
        string BP_Scheme_Get_Details_By_Value(string requestData);

        /// <summary>
        /// BP_Scheme_List_4_BMRMZM later extends this literal. The two are dispatched separately
        /// even though one name contains the other.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Scheme_List")]
        string BP_Scheme_List(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Order_Product_Get_Via_APP")]
        string BP_Order_Product_Get_Via_APP(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Scheme_Get_Details_By_Value_Probability")]
        string BP_Scheme_Get_Details_By_Value_Probability(string requestData);

        /// <summary>
        /// BP_Scheme_Product_Details_4_BMRMZM later shares this text up to Details, and the rest of
        /// the literal decides which method runs.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Scheme_Product_Details_Via_App")]
        string BP_Scheme_Product_Details_Via_App(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_BusinessPartner_Slab_Status")]
        string Get_BusinessPartner_Slab_Status(string requestData);

        /// <summary>
        /// This route and BusinessPartner_Save_Via_App near the top differ only by the RM_ prefix.
        /// Each has its own method and route.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "RM_BusinessPartner_Save_Via_App")]
        string RM_BusinessPartner_Save_Via_App(string requestData);

        /// <summary>
        /// TourPlan_CheckDuplicate_By_Date without _v2 is declared near the end, and both paths
        /// stay reachable.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_CheckDuplicate_By_Date_v2")]
        string TourPlan_CheckDuplicate_By_Date_v2(string requestData);

        /// <summary>
        /// This route and the two lookups after it each have a counterpart without _v2 declared
        /// earlier. In all three pairs only the _v2 literal differs.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Delete_By_TourPlanId_v2")]
        string TourPlan_Delete_By_TourPlanId_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Get_List_By_EmployeeId_v2")]
        string TourPlan_Get_List_By_EmployeeId_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Get_List_By_TourPlanId_v2")]
        string TourPlan_Get_List_By_TourPlanId_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Save_Update_Pending_Status_From_Rejected")]
        string TourPlan_Save_Update_Pending_Status_From_Rejected(string requestData);

        /// <summary>
        /// TourPlan_Save without the suffix sits near the end. Both routes are live, and a caller
        /// picks one purely by path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Save_v2")]
        string TourPlan_Save_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2_RM_NEW")]
        string Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2_RM_NEW(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2_ZM_GET")]
        string Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2_ZM_GET(string requestData);

        /// <summary>
        /// Employee_TourPlan_Monthly_Approval_Rejection_By_ParentEmployeeId_v2 without _ZM is
        /// declared later, next to a _Commit_ form. All are independent templates.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_Monthly_Approval_Rejection_By_ParentEmployeeId_v2_ZM")]
        string Employee_TourPlan_Monthly_Approval_Rejection_By_ParentEmployeeId_v2_ZM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Approval_Save_By_RM_v2")]
        string TourPlan_Approval_Save_By_RM_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Search_By_RM_From_BMId_N_TourDate_v2_ZM")]
        string TourPlan_Search_By_RM_From_BMId_N_TourDate_v2_ZM(string requestData);

        /// <summary>
        /// No counterpart without _v2 is declared in this contract, so the _v2 text must be part of
        /// the posted path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "View_TourPlan_By_RM_v2")]
        string View_TourPlan_By_RM_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BM_Expense_Approval_Search_Tour_By_MonthYear_v2")]
        string BM_Expense_Approval_Search_Tour_By_MonthYear_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_Execution_Detail_by_TourPlanId_v2")]
        string Employee_TourPlan_Execution_Detail_by_TourPlanId_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_Search_by_MonthYear_4_ExpenseClaim_v2")]
        string Employee_TourPlan_Search_by_MonthYear_4_ExpenseClaim_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BM_Expense_Approval_Detail_By_TourPlanId_N_RM_v2")]
        string BM_Expense_Approval_Detail_By_TourPlanId_N_RM_v2(string requestData);

        /// <summary>
        /// The only OtherExpense route with a _v2 suffix. The _Delete, _Get_By_TourPlanId, _Get_Id
        /// and _Save OtherExpense routes near the end have none.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_OtherExpense_Check_v2")]
        string Employee_TourPlan_OtherExpense_Check_v2(string requestData);

        /// <summary>
        /// This route and the three Breakup_Master routes after it are separate templates. Nothing
        /// in the contract sets an order of calls among them.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Offline_Territory_Type")]
        string Get_Offline_Territory_Type(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Offline_Territory_Breakup_Master_Delete")]
        string Offline_Territory_Breakup_Master_Delete(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Offline_Territory_Breakup_Master_Update")]
        string Offline_Territory_Breakup_Master_Update(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Offline_Territory_Breakup_Master_save")]
        string Offline_Territory_Breakup_Master_save(string requestData);

        /// <summary>
        /// Extends Offline_Territory_Marketwise_Get_Filter from earlier, and whole-segment matching
        /// keeps the two apart.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Offline_Territory_Marketwise_Get_Filter_By_Parent")]
        string Offline_Territory_Marketwise_Get_Filter_By_Parent(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Search_BusinessPartner_4_RMZM")]
        string TourPlan_Search_BusinessPartner_4_RMZM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Search_Employee_HeadQuater_Wise")]
        string TourPlan_Search_Employee_HeadQuater_Wise(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "offline_BusinessPartnerAreaName_Get_By_ParentHeadQuater")]
        string offline_BusinessPartnerAreaName_Get_By_ParentHeadQuater(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2_RM")]
        string Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2_RM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2_RM_GET")]
        string Employee_TourPlan_Detail_Get_For_Approval_Rejection_By_ParentEmployeeId_N_TourPlanId_v2_RM_GET(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_Monthly_Approval_Rejection_By_ParentEmployeeId_v2")]
        string Employee_TourPlan_Monthly_Approval_Rejection_By_ParentEmployeeId_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_Monthly_Approval_Rejection_Commit_By_ParentEmployeeId_v2")]
        string Employee_TourPlan_Monthly_Approval_Rejection_Commit_By_ParentEmployeeId_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Save_By_RM_v2")]
        string TourPlan_Save_By_RM_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Scheme_List_4_BMRMZM")]
        string BP_Scheme_List_4_BMRMZM(string requestData);

        /// <summary>
        /// BusinessPartner_Get_List_4_FieldVisit near the top is this literal without _By_RMZM, and
        /// each keeps its own endpoint.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BusinessPartner_Get_List_4_FieldVisit_By_RMZM")]
        string BusinessPartner_Get_List_4_FieldVisit_By_RMZM(string requestData);

        /// <summary>
        /// These _4_BM and _4_RM routes use By_ZM and are separate from the By_NSM routes earlier.
        /// Their tails are literal text that the caller cannot vary.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_1_Days_TourVisit_Statistics_By_ZM_4_BM")]
        string Get_1_Days_TourVisit_Statistics_By_ZM_4_BM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_1_Days_TourVisit_Statistics_By_ZM_4_RM")]
        string Get_1_Days_TourVisit_Statistics_By_ZM_4_RM(string requestData);

        /// <summary>
        /// This route and Employee_Asset_Policy_Agreement_Commit below share a stem but are two
        /// templates. The contract does not require one to be called before the other.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_Asset_Policy")]
        string Employee_Asset_Policy(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_Asset_Policy_Agreement_Commit")]
        string Employee_Asset_Policy_Agreement_Commit(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_Change_Password")]
        string Employee_Change_Password(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_List_Get_By_ParentEmployeeId")]
        string Employee_List_Get_By_ParentEmployeeId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_Profile_Get_By_Id")]
        string Employee_Profile_Get_By_Id(string requestData);

        /// <summary>
        /// This route and the two after it are _v2 forms of routes declared earlier without the
        /// suffix. Each pair runs side by side.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Save_4_Deviation_v2")]
        string TourPlan_Save_4_Deviation_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Save_Existing_BusinessPartner_List_From_FieldVisit_v2")]
        string TourPlan_Save_Existing_BusinessPartner_List_From_FieldVisit_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Save_From_FieldVisit_v2")]
        string TourPlan_Save_From_FieldVisit_v2(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Visit_Tour_Save_Join_FieldWork")]
        string Visit_Tour_Save_Join_FieldWork(string requestData);

        /// <summary>
        /// Starts the Master_ routes without a prefix, which have the same shape as the BP_Master_
        /// routes above. A change to one set does not carry over to the other through the contract.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Master_Brand")]
        string Master_Brand(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Master_City_By_StateId")]
        string Master_City_By_StateId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Master_ProductDetail_By_category_subcategory_and_brand_Id")]
        string Master_ProductDetail_By_category_subcategory_and_brand_Id(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Master_ProductDetail_By_productId")]
        string Master_ProductDetail_By_productId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Master_State")]
        string Master_State(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Master_SubCategory_By_categoryId")]
        string Master_SubCategory_By_categoryId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Order_History_By_BusinessPartnerId")]
        string Order_History_By_BusinessPartnerId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Order_History_Product_By_OrderId")]
        string Order_History_Product_By_OrderId(string requestData);

        /// <summary>
        /// This route and BP_Order_Placed_Via_APP earlier differ only by the prefix, and each has
        /// its own operation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Order_Placed_Via_APP")]
        string Order_Placed_Via_APP(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Special_Scheme_Get_Details_By_Value")]
        string Special_Scheme_Get_Details_By_Value(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BM_Scheme_Type_GetList_4_Retailer_App")]
        string BM_Scheme_Type_GetList_4_Retailer_App(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Scheme_Product_Details_4_BMRMZM")]
        string BP_Scheme_Product_Details_4_BMRMZM(string requestData);

        /// <summary>
        /// Five routes share the stem Get_Monthwise_TourVisit_Statistics_By_: this one, the _RM one
        /// next, and the ZM, ZMRM and NSM_4_RMBM ones earlier. Each is matched only by its whole
        /// literal.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Monthwise_TourVisit_Statistics_By_BM")]
        string Get_Monthwise_TourVisit_Statistics_By_BM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Monthwise_TourVisit_Statistics_By_RM")]
        string Get_Monthwise_TourVisit_Statistics_By_RM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_ExpenseType_Get")]
        string Employee_ExpenseType_Get(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_Claim_Expense")]
        string Employee_TourPlan_Claim_Expense(string requestData);

        /// <summary>
        /// The OtherExpense routes from here through _Save each take the whole request in
        /// requestData. Delete, both gets and save are dispatched only by their literals.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_OtherExpense_Delete")]
        string Employee_TourPlan_OtherExpense_Delete(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_OtherExpense_Get_By_TourPlanId")]
        string Employee_TourPlan_OtherExpense_Get_By_TourPlanId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_OtherExpense_Get_Id")]
        string Employee_TourPlan_OtherExpense_Get_Id(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_TourPlan_OtherExpense_Save")]
        string Employee_TourPlan_OtherExpense_Save(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_CheckDuplicate_By_Date")]
        string TourPlan_CheckDuplicate_By_Date(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Save")]
        string TourPlan_Save(string requestData);

        /// <summary>
        /// TourPlan_Search_BusinessPartner with no suffix. The _Advanced route right after extends
        /// the literal and is a separate endpoint.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Search_BusinessPartner")]
        string TourPlan_Search_BusinessPartner(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "TourPlan_Search_BusinessPartner_Advanced")]
        string TourPlan_Search_BusinessPartner_Advanced(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Get_By_BusinessPartnerId")]
        string BP_Get_By_BusinessPartnerId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Master_Brand")]
        string BP_Master_Brand(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Master_Category")]
        string BP_Master_Category(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_Master_CityArea_By_CityId")]
        string BP_Master_CityArea_By_CityId(string requestData);

        /// <summary>
        /// This route and Employee_Update_Profile_Via_App below are unrelated templates that happen
        /// to share wording. Each is reached only through its own path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BP_UpdateProfile_Via_App")]
        string BP_UpdateProfile_Via_App(string requestData);

        /// <summary>
        /// This literal has no underscores, unlike most here, and it is matched exactly as written
        /// like every other.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "BMMeetingOptions")]
        string BMMeetingOptions(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Employee_Update_Profile_Via_App")]
        string Employee_Update_Profile_Via_App(string requestData);

        /// <summary>
        /// Master_AreaTerritory_By_CityAreaId and Master_CityArea_By_CityId are separate routes.
        /// Any order of calls between them is left to the client, because the contract sets none.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Master_AreaTerritory_By_CityAreaId")]
        string Master_AreaTerritory_By_CityAreaId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Master_CityArea_By_CityId")]
        string Master_CityArea_By_CityId(string requestData);

        /// <summary>
        /// Closes the contract. A member added after it needs its own OperationContract and a
        /// unique WebInvoke template: without the first it is not exposed, and a duplicate template
        /// stops the host from opening.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Master_Stockist")]
        string Master_Stockist(string requestData);
    }
}
