/*
 * Tests start-up argument handling: ArgsHelper.GetArgsModel reading the login keys from a
 * smartclient link among the arguments, and SharedVariable.Initialization taking launch JSON that
 * App.Base64 encodes and the test decodes again.
 */
using SmartClient.Backdoor;
using Xunit;

namespace SmartClient.Tests
{
    public class LaunchArgumentsTests
    {
        [Fact]
        public void A_smartclient_link_gives_all_six_keys()
        {
            ArgsModel model = ArgsHelper.GetArgsModel(new[] { "e30=", "smartclient://-token:T1#-dwbm:100100#-uid:zhangsan#-pwd: pw #-type:01#-param:AB;CD" });

            Assert.Equal("T1", model.Token);
            Assert.Equal("100100", model.LoginUnit);
            Assert.Equal("zhangsan", model.LoginId);
            // Values are expected verbatim, spaces included; only the parameter is expected
            // lowercased, "AB;CD" giving "ab;cd".
            Assert.Equal(" pw ", model.PassWord);
            Assert.Equal("01", model.LoginType);
            Assert.Equal("ab;cd", model.Parameter);
        }

        [Fact]
        public void Without_a_smartclient_argument_every_key_is_null()
        {
            ArgsModel model = ArgsHelper.GetArgsModel(new[] { "e30=", "-noupdate" });

            Assert.Null(model.Token);
            Assert.Null(model.LoginUnit);
            Assert.Null(model.Parameter);
        }

        [Fact]
        public void The_launch_json_is_read_from_base64_as_the_start_does()
        {
            string json = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(App.Base64("{\"DWBM\":\"100100\",\"GH\":\"0001\"}")));

            Assert.True(SharedVariable.Initialization(json));
            Assert.Equal("0001", SharedVariable.Get(SharedVarKeys.GH));
            // A key absent from the JSON is expected to read back as null.
            Assert.Null(SharedVariable.Get("wsbh"));
            // The JSON literal null is expected to be refused.
            Assert.False(SharedVariable.Initialization("null"));
        }
    }
}
