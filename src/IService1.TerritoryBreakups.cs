/*
 * Declares the WCF service contract operations for offline territory breakups and business-partner
 * area names. Each operation accepts a JSON POST whose body is bound to a single string parameter
 * and returns a string in a JSON response.
 */
using System;
using System.Net.Mail;
using System.Device.Location;
using System.Data.SqlClient;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace SynoLia
{
    // NOTE: You can use the "Rename" command on the "Refactor" menu to change the interface name "IService1" in both code and config file together.
    [ServiceContract]
    public partial interface IService1
    {
        /// <summary>
        /// Handles POSTs to Get_Offline_TerritoryBreakUp_Type; the URI template matches the method
        /// name.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Offline_TerritoryBreakUp_Type")]
        string Get_Offline_TerritoryBreakUp_Type(string requestData);

        /// <summary>
        /// Handles POSTs to Get_Offline_TerritoryBreakUp_Details_Get_BM, with the same request and
        /// response format.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Offline_TerritoryBreakUp_Details_Get_BM")]
        string Get_Offline_TerritoryBreakUp_Details_Get_BM(string requestData);

        /// <summary>
        /// Handles POSTs to offline_BusinessPartnerAreaName_Get, which lists area names for the
        /// requesting employee.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "offline_BusinessPartnerAreaName_Get")]
        string offline_BusinessPartnerAreaName_Get(string requestData);

        /// <summary>
        /// Handles POSTs to offline_BusinessPartnerAreaName_Get_By_RM, which lists area names for
        /// an employee named in the request.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "offline_BusinessPartnerAreaName_Get_By_RM")]
        string offline_BusinessPartnerAreaName_Get_By_RM(string requestData);

        /// <summary>
        /// Handles POSTs to Get_Offline_TerritoryBreakUp_Details_Get_RM, which takes a second
        /// employee id in the body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Offline_TerritoryBreakUp_Details_Get_RM")]
        string Get_Offline_TerritoryBreakUp_Details_Get_RM(string requestData);

        /// <summary>
        /// Handles POSTs to Get_Offline_TerritoryBreakUp_Type_RM, the last operation in this part
        /// of the contract.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_Offline_TerritoryBreakUp_Type_RM")]
        string Get_Offline_TerritoryBreakUp_Type_RM(string requestData);
    }
}
