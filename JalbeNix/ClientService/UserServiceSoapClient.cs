using System.ServiceModel;

namespace PelvoVel.ClientService.MyJsonCloud
{
    /// <summary>
    /// The user web service's SOAP contract, as its service reference gives it.
    /// </summary>
    [ServiceContract(Namespace = "http://tempuri.org/", ConfigurationName = "MyJsonCloud.UserServiceSoap")]
    public interface UserServiceSoap
    {
        /// <summary>
        /// Answers the signed-in user as JSON.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/LoginUser", ReplyAction = "*")]
        string LoginUser(string username, string password);
    }

    public partial class UserServiceSoapClient : ClientBase<UserServiceSoap>, UserServiceSoap
    {
        /// <summary>
        /// The endpoint, with its address and binding, comes from the program's config.
        /// </summary>
        public UserServiceSoapClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {
        }

        public string LoginUser(string username, string password)
        {
            return Channel.LoginUser(username, password);
        }
    }
}
