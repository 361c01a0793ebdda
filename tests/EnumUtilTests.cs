using MiteTec.Model.Enumerations;
using MiteTec.Model.Enumerations.Extensions;
using Xunit;

namespace MiteTec.Tests
{
    public class EnumUtilTests
    {
        [Fact]
        public void GetEnumAsString_GivesDescription_OrNameWithoutOne()
        {
            Assert.Equal("Non-Gyn Cytology", AccessionType.NonGynCytology.GetEnumAsString());
            Assert.Equal("Unknown", EnumUtil<AccessionType>.GetEnumAsString(AccessionType.Unknown));
            // A combined flags value names no single field.
            Assert.Equal("Ambient, Frozen", EnumUtil<TransportZone>.GetEnumAsString(TransportZone.Ambient | TransportZone.Frozen));
        }

        [Fact]
        public void GetEnumValueStringFromDescription_MatchesByDescription_HonouringIgnoreCase()
        {
            Assert.Equal("ClinicalLab", EnumUtil<AccessionType>.GetEnumValueStringFromDescription("Clinical", false));
            Assert.Equal("ClinicalLab", EnumUtil<AccessionType>.GetEnumValueStringFromDescription("CLINICAL", true));
            Assert.Null(EnumUtil<AccessionType>.GetEnumValueStringFromDescription("CLINICAL", false));
            Assert.Null(EnumUtil<AccessionType>.GetEnumValueStringFromDescription("Unknown", true));
        }
    }
}
