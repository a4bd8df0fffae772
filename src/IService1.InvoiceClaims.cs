/*
 * Declares four POST operations on the partial service contract. Each takes the raw JSON request
 * body as one string and returns a JSON string, and the matching partial class parses that string
 * itself. The operations cover a monthly tour and attendance report, fetching and approving
 * invoice claims, and listing distinct business-partner areas.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO.Ports;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using static System.Net.WebRequestMethods;

namespace SynoLia
{
    public partial interface IService1
    {
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "getRMMonthly_TourVisit_Report", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]

        string getRMMonthly_TourVisit_Report(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Order_Invoice_Claim_Get_4_RMZM", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]

        string Order_Invoice_Claim_Get_4_RMZM(string requestData);

        /// <summary>
        /// The request body must also carry an OrderDetails table that lists the orders and image
        /// ids to update.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Order_Invoice_Claim_Approval_Update_By_RMZM", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]

        string Order_Invoice_Claim_Approval_Update_By_RMZM(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "get_Distinct_BusinessPartner_Area_EmployeeWise", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]

        string get_Distinct_BusinessPartner_Area_EmployeeWise(string requestData);

    }

}
