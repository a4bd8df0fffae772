/*
 * Declares five WCF operations that share one contract shape. Each is an HTTP POST that takes a
 * JSON-formatted string and returns a JSON-formatted string. The service parses that string itself
 * and sends back its own serialized JSON text.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace SynoLia
{
    public partial interface IService1
    {
        /// <summary>
        /// Both request and response use WebMessageFormat.Json, so the requestData string and the
        /// returned string travel as JSON string values.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string RM_BusinessPartner_Get_List(string requestData);
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string RM_BM_BusinessPartner_List(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string RM_BM_Order_History(string requestData);


        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string Employee_BusinessPartner_Approval_Rejection_By_ParentEmployeeId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string Employee_TourPlan_Monthly_Approval_Rejection_By_ParentEmployeeId(string requestData);

    }



}
