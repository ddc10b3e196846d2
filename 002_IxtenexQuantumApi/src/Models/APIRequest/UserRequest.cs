namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    /// <summary>
    /// Id 0 inserts a user, a positive Id updates one; every field becomes a procedure parameter.
    /// </summary>
    public class UserRequest
    {
        public int Id { get; set; }
        public string LoginName { get; set; }
        public string? Password { get; set; }
        public string? Phone { get; set; }
        public string? Mobile { get; set; }
        public int Role { get; set; }
        public int UserType { get; set; }
        public string Email { get; set; }
        public string? UserName { get; set; }
        public int? TimeZone { get; set; }
    }
}
