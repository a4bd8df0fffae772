/*
 * Declares a WCF web contract of eight operations, each served by HTTP POST at a relative path
 * equal to its method name, with one string in and one string out, both marked as JSON. Under the
 * default bare body style, a client posts a JSON string literal and gets back a JSON-quoted
 * string, so any structured payload travels as text inside it.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace SynoLia
{
    /// <summary>
    /// A WCF host exposes only the members carrying OperationContract.
    /// </summary>
    [ServiceContract]
    public interface Ivisit
    {
        /// <summary>
        /// Every operation repeats this pattern, and its UriTemplate fixes the client-facing URL,
        /// so renaming one breaks existing callers.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Get_10_Days_TourVisit_Statistics")]
        string Get_10_Days_TourVisit_Statistics(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Master_Stockist_Of_BM_By_Parent")]
        string Master_Stockist_Of_BM_By_Parent(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Visit_Detail_Meeting_With_Save")]
        string Visit_Detail_Meeting_With_Save(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Visit_Detail_POB_Photos_Save")]
        string Visit_Detail_POB_Photos_Save(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Visit_Detail_Product_Showcase_Save")]
        string Visit_Detail_Product_Showcase_Save(string requestData);

        /// <summary>
        /// Deletion also uses POST, so all eight operations share one HTTP verb.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Visit_Detail_Product_Wishlist_Delete")]
        string Visit_Detail_Product_Wishlist_Delete(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Visit_Detail_Product_Wishlist_Get_By_BusinessPartnerId")]
        string Visit_Detail_Product_Wishlist_Get_By_BusinessPartnerId(string requestData);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "Visit_Detail_Product_Wishlist_Save")]
        string Visit_Detail_Product_Wishlist_Save(string requestData);
    }
}
