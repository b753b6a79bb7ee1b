/*
 * Checks the tax-code lookups end to end by sending one message per test through Ask and reading
 * the JSON reply. The company and person tests compare each returned field, the version number
 * included, with fixed records. The unknown-code test expects a false status, the not-found
 * message and no name. The fallback test sets the static Lookup.MasothueDown flag so the answer
 * must come another way, then puts the flag back whatever happens.
 */
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

namespace SignUSBToken.Tests
{
    // "<tax code>*company|person" over the WebSocket, answered from the lookup stand-in's data/lookup/records.tsv.
    public class LookupTests
    {
        /// <summary>
        /// Every test goes through here, so TestEnv.Start is called before each send and no test
        /// has to run first. A null reply fails at the NotNull check rather than as a JSON parse
        /// error, which keeps a missing answer distinct from a malformed one.
        /// </summary>
        static JObject Ask(string message)
        {
            TestEnv.Start();
            string answer = TestEnv.Send(message);
            Assert.NotNull(answer);
            return JObject.Parse(answer);
        }

        [Fact]
        public void CompanyLookupReadsTheResultPage()
        {
            var a = Ask("0101234567*company");
            Assert.True((bool)a["CompanyGetStatus"]);
            Assert.Equal("0101234567", (string)a["CompanyTaxCode"]);
            Assert.Equal("CÔNG TY CỔ PHẦN HÓA ĐƠN ĐIỆN TỬ THỬ NGHIỆM", (string)a["CompanyName"]);
            Assert.Equal("Số 12 phố Duy Tân, Phường Dịch Vọng Hậu, Quận Cầu Giấy, Thành phố Hà Nội, Việt Nam", (string)a["CompanyAddress"]);
            Assert.Equal("Nguyễn Văn An", (string)a["CompanyDelegate"]);
            Assert.Equal("02437951234", (string)a["CompanyPhone"]);
            Assert.Equal("Cập nhật lần cuối vào: 2024-03-15 08:20:11", (string)a["CompanyUpdateTime"]);
            Assert.Equal("2.6.8", (string)a["VersionNumber"]);
        }

        [Fact]
        public void PersonLookupReadsTheResultPage()
        {
            var a = Ask("8012345678*person");
            Assert.True((bool)a["PersonGetStatus"]);
            Assert.Equal("8012345678", (string)a["PersonTaxCode"]);
            Assert.Equal("Phạm Minh Đức", (string)a["PersonName"]);
            Assert.Equal("Phường Trung Hòa, Quận Cầu Giấy, Thành phố Hà Nội", (string)a["PersonAddress"]);
            Assert.Equal("0912345678", (string)a["PersonPhone"]);
            Assert.Equal("Cập nhật lần cuối vào: 2022-09-20 10:11:12", (string)a["PersonUpdateTime"]);
            Assert.Equal("2.6.8", (string)a["VersionNumber"]);
        }

        [Fact]
        public void UnknownCodeIsNotFound()
        {
            // This code differs from the known 0101234567 only in its last digit. A reply must
            // still arrive and parse, with CompanyGetStatus false, the Vietnamese not-found text
            // in CompanyCallbackError and CompanyName absent.
            var a = Ask("0101234560*company");
            Assert.False((bool)a["CompanyGetStatus"]);
            Assert.Equal("Không tìm thấy thông tin. Vui lòng kiểm tra lại MST", (string)a["CompanyCallbackError"]);
            Assert.Null((string)a["CompanyName"]);
        }

        [Fact]
        public void CompanyLookupFallsBackToTheCompanyInfoApi()
        {
            // The flag is static and is seen by every test. xUnit runs the tests of one class one
            // at a time, and the finally resets the flag even when an assertion throws. Without
            // that reset, later company lookups would lose their phone and update time and fail.
            Lookup.MasothueDown = true;
            try
            {
                var a = Ask("0312345678*company");
                Assert.True((bool)a["CompanyGetStatus"]);
                Assert.Equal("0312345678", (string)a["CompanyTaxCode"]);
                Assert.Equal("CÔNG TY TNHH THƯƠNG MẠI DỊCH VỤ SÀI GÒN XANH", (string)a["CompanyName"]);
                Assert.Equal("45 Lê Lợi, Phường Bến Nghé, Quận 1, Thành phố Hồ Chí Minh, Việt Nam", (string)a["CompanyAddress"]);
                Assert.Equal("Trần Thị Bích Ngọc", (string)a["CompanyDelegate"]);
                // The API has no phone or update time: their absence shows the answer came from it.
                Assert.Null((string)a["CompanyPhone"]);
                Assert.Null((string)a["CompanyUpdateTime"]);
            }
            finally
            {
                Lookup.MasothueDown = false;
            }
        }
    }
}
