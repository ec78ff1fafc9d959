using System.Collections.Generic;
using BELMEZA.Scan.Communication;
using Newtonsoft.Json;
using Xunit;

namespace BELMEZA.Scan.Tests
{
    /// <summary>The JSON rules both transports rest on.</summary>
    public class ProtocolTests
    {
        [Fact]
        public void JsonSettingsLeaveOutDefaultsAndReadThemBack()
        {
            // Only scannerCode is set. result and msg keep their defaults, so these settings leave
            // them out of the JSON.
            var request = new BTSGetObject { scannerCode = "C-1" };
            var json = JsonConvert.SerializeObject(request, cBtCommunication.JsonSettings);
            Assert.DoesNotContain("result", json);
            Assert.DoesNotContain("msg", json);
            Assert.Contains("\"scannerCode\":\"C-1\"", json);

            var back = JsonConvert.DeserializeObject<BTSGetObject>(json, cBtCommunication.JsonSettings);
            // A missing result reads back as BTSResult.OK.
            Assert.Equal(BTSResult.OK, back.result);
            Assert.Equal("C-1", back.scannerCode);
        }

        [Fact]
        public void NoIdAndFeatureDefaultsSurviveTheRoundTrip()
        {
            // A new colli type's productId must come back as NO_ID, even though default values are
            // left out of the JSON.
            var colliType = JsonConvert.DeserializeObject<BTSColliType>(JsonConvert.SerializeObject(new BTSColliType(), cBtCommunication.JsonSettings), cBtCommunication.JsonSettings);
            Assert.Equal(cBtCommunication.NO_ID, colliType.productId);

            // An empty feature set must also come back as None.
            var noFeatures = new BTSScanProfile { activeFeatures = BTSActiveFeaturesT.None };
            var profile = JsonConvert.DeserializeObject<BTSScanProfile>(JsonConvert.SerializeObject(noFeatures, cBtCommunication.JsonSettings), cBtCommunication.JsonSettings);
            Assert.Equal(BTSActiveFeaturesT.None, profile.activeFeatures);
        }

        [Fact]
        public void TypeByCommandMapsRequestsToTheirPayloads()
        {
            Assert.Equal(typeof(BTSGetObject), cBtCommunication.typeByCommand(BTSCommand.getStatus));
            Assert.Equal(typeof(BTSPackProductRequest), cBtCommunication.typeByCommand(BTSCommand.packProduct));
            Assert.Equal(typeof(BTSSetScanProfile), cBtCommunication.typeByCommand(BTSCommand.setScanProfile));
            // A command without a payload type maps to null.
            Assert.Null(cBtCommunication.typeByCommand(BTSCommand.getDwProject));
        }
    }
}
