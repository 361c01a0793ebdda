/*
 * User roles with explicit values 0–3, Client being the default zero.
 */
namespace MiteTec.Model.Enumerations
{
    public enum UserRole
    {
        Client = 0, 
        Phleb = 1,
        Admin = 2,
        PSUser = 3
    }
}
