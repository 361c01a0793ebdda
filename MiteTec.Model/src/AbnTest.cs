/*
 * Holds a test's Code, Description, Price and Cpt as plain strings, with no serialization
 * attributes.
 */
namespace MiteTec.Model
{
    public class AbnTest
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public string Price { get; set; }

        public string Cpt { get; set; }
    }
}
