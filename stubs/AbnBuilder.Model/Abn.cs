// Stand-in for the ABN builder's model library, which can't be had here. The business client only
// hands an Abn to the service's GetAbnDocument.
using System.Runtime.Serialization;

namespace PathSys.AbnBuilder.Model
{
    [DataContract]
    public class Abn
    {
    }
}
