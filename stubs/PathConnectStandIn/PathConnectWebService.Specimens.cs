// Stand-in for the PathConnect web service and its SiteMinder sign-in page, which can't be had here.
// This file: the specimen container operations the stand-in serves (area Specimens).
using System.Collections.Generic;
using System.Linq;
using MiteTec.Model;

namespace PathConnectStandIn
{
    public partial class PathConnectWebService
    {
        /// <summary>
        /// Every specimen container, ordered by specimen code.
        /// </summary>
        public List<SpecimenContainer> GetSpecimenContainers()
        {
            CurrentSession();
            lock (_data)
            {
                return _data.SpecimenContainers.OrderBy(c => c.SpecimenCode).ToList();
            }
        }
    }
}
