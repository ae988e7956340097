using System;
using Autodesk.ProcessPower.Common;
using Xunit;

namespace PnPCommonMgd.Tests
{
    public class MapModelTests
    {
        [Fact]
        public void ClassMapsAreFoundByClassAndExternalNameAndPairsByEitherName()
        {
            var pairs = new PnPPropertyPairCollection();
            var values = new PnPValueMapCollection();
            values.Add(new PnPValueMap("Open", "O"));
            pairs.Add(new PnPPropertyPair("Tag", "TAG", true, false, new PnPValueMapCollection()));
            pairs.Add(new PnPPropertyPair("Status", "STATUS", true, false, values));
            var classes = new PnPClassMapCollection();
            classes.Add(new PnPClassMap("Pump", "Pumps", pairs, new System.Collections.Specialized.StringCollection { "Tag" }));
            var map = new PnPMap(classes, "map", "", null);

            PnPClassMap pump = map.FindClassPropertyMapByClassName("PUMP");
            Assert.Same(pump, map.FindClassPropertyMap("pump", "pumps"));
            Assert.Same(pump, Assert.Single(map.FindClassPropertyMapByExternalObjectName("PUMPS")));
            Assert.Same(pairs["Status"], pump.FindPairByExternalPropertyName("status"));
            PnPPropertyPair status = pump.FindPairByClassPropertyName("STATUS");
            Assert.Equal("O", status.FindValueMapByName("open").ExternalValueName);
            Assert.Equal("Open", Assert.Single(status.FindValueMapByExternalName("o")).Name);
            Assert.NotNull(status.FindValueMap("OPEN", "o"));
            Assert.Null(map.FindClassPropertyMapByClassName("Valve"));
        }
    }
}
