namespace JalbeNix.ClientService
{
    /// <summary>
    /// The signed-in user, as the user web service's LoginUser answers it in JSON.
    /// </summary>
    public class Usuario
    {
        public string email { get; set; }
    }
}
