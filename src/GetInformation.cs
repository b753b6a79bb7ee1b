/*
 * Looks up a company or a person by tax code on a tax-code search website and fills an
 * InformationCompany or InformationPerson result. Each lookup makes three calls with one
 * HttpRequest: it fetches a token, posts the search with that token, and, when the search reports
 * success, downloads the result page and reads its info table. Failures go into the result's error
 * and status fields instead of being thrown. For companies, any exception triggers a second lookup
 * through a JSON REST API whose result replaces the object; the person lookup has no such
 * fallback.
 */
using System;
using System.Linq;
using Leaf.xNet;
using SuperWebSocket;
using System.Windows.Forms;
using HtmlAgilityPack;
using RestSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using Fizzler.Systems.HtmlAgilityPack;
using SignUSBToken.ServiceSignUSB;

namespace SignUSBToken
{
    public class GetInformation
    {
        public static InformationCompany GetInformationCompany(string TaxCode)
        {
            InformationCompany informationCompany = new InformationCompany();
            // Nothing in this method assigns this variable, so every error path copies an empty
            // string into the result's proxy-IP field.
            string CompanyCallbackProxyIp = "";
            try
            {
                var request = new HttpRequest();
                request.UserAgent = "Mozilla/5.0 (Macintosh; Intel Mac OS X 10_15_7) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/90.0.4430.93 Safari/537.36";
                // Step one: the JSON reply carries the token that both the search post and the
                // page URL must include.
                var response = request.Post("https://masothue.com/Ajax/Token/", "Content-type", "application/x-www-form-urlencoded; charset=UTF-8");
                string tokenJson = "";

                // Each IsOK check has its own else branch that records a connection failure with
                // the same message, so the result does not show which of the three stages failed.
                if (response.IsOK)
                {
                    tokenJson = response.ToString();
                    var tokenReply = JsonConvert.DeserializeObject<dynamic>(tokenJson);
                    string token = tokenReply["token"];

                    // Both values are URL-encoded so that characters such as + or & in the tax
                    // code or token cannot break the form fields.
                    string postData = $"q={WebUtility.UrlEncode(TaxCode)}&type=auto&token={WebUtility.UrlEncode(token)}&force-search=1";
                    string searchUrl = $"https://masothue.com/Ajax/Search/";

                    // The request object is reused, so the user agent set above applies to every
                    // call.
                    response = request.Post(searchUrl, postData, "application/x-www-form-urlencoded; charset=UTF-8");

                    string searchJson = "";
                    if (response.IsOK)
                    {
                        searchJson = response.ToString();
                        var searchReply = JsonConvert.DeserializeObject<dynamic>(searchJson);

                        // Only 0 and 1 are handled; any other value returns the result as
                        // constructed. A reply without a success key cannot be cast to int, and
                        // the exception reaches the catch.
                        switch ((int)searchReply["success"])
                        {
                            case 0:
                                // Success 0 means the search found nothing, so a not-found message
                                // is stored and the status is false.
                                informationCompany.CompanyCallbackError = "Không tìm thấy thông tin. Vui lòng kiểm tra lại MST";
                                informationCompany.CompanyCallbackProxyIp = CompanyCallbackProxyIp;
                                informationCompany.CompanyGetStatus = false;
                                break;
                            case 1:
                                // The page URL repeats the search post's form fields as a query
                                // string.
                                string pageUrl = $"https://masothue.com/Search/?q={WebUtility.UrlEncode(TaxCode)}&type=auto&token={WebUtility.UrlEncode(token)}&force-search=1";

                                response = request.Get(pageUrl);
                                string pageHtml = "";
                                if (response.IsOK)
                                {
                                    pageHtml = response.ToString();

                                    var doc = new HtmlAgilityPack.HtmlDocument();
                                    Console.Write(doc);
                                    doc.LoadHtml(pageHtml);
                                    // If the page lacks the table or its tbody, QuerySelector
                                    // returns null and the chain throws, which sends control to
                                    // the catch and the REST fallback.
                                    var parentNodes = doc.DocumentNode
                                    .QuerySelector("table.table-taxinfo")
                                    .QuerySelector("tbody")
                                    .SelectNodes("tr").ToList();

                                    foreach (var node in parentNodes)
                                    {
                                        // Labels are matched on their exact InnerText, including
                                        // the leading space, so a whitespace change in the markup
                                        // leaves a field unfilled without any error. The checks
                                        // are independent, so a later row with the same label
                                        // overwrites an earlier one.
                                        if (node.SelectSingleNode("td[1]") != null && node.SelectSingleNode("td[1]").InnerText == " Mã số thuế")
                                        {
                                            // Removing spaces strips the padding around the value;
                                            // phone numbers lose internal spaces the same way.
                                            informationCompany.CompanyTaxCode = node.SelectSingleNode("td[2]").InnerText.Replace(" ", "");
                                        }
                                        if (node.SelectSingleNode("td[1]") != null && node.SelectSingleNode("td[1]").InnerText == " Địa chỉ")
                                        {
                                            // TrimStart then TrimEnd removes whitespace on both
                                            // sides and keeps the spaces inside the address.
                                            informationCompany.CompanyAddress = node.SelectSingleNode("td[2]").InnerText.TrimStart().TrimEnd();
                                        }
                                        if (node.SelectSingleNode("td[1]") != null && node.SelectSingleNode("td[1]").InnerText == " Người đại diện")
                                        {
                                            // The representative's name is read from the link
                                            // inside the cell; a row with this label but no span
                                            // link throws into the catch.
                                            informationCompany.CompanyDelegate = node.SelectSingleNode("td[2]/span/a").InnerText.TrimStart().TrimEnd();
                                        }
                                        if (node.SelectSingleNode("td[1]") != null && node.SelectSingleNode("td[1]").InnerText == " Điện thoại")
                                        {
                                            informationCompany.CompanyPhone = node.SelectSingleNode("td[2]").InnerText.Replace(" ", "");
                                        }
                                        // Any row with an em cell sets the update time, with a
                                        // fixed label in front; when several rows have one, the
                                        // last one wins.
                                        if (node.SelectSingleNode("td/em") != null)
                                        {
                                            informationCompany.CompanyUpdateTime = "Cập nhật lần cuối vào: " + node.SelectSingleNode("td/em").InnerText;
                                        }
                                    };

                                    // The name comes from the copy span in the table header and is
                                    // read after the rows; the status is set to true only after
                                    // this succeeds.
                                    informationCompany.CompanyName = doc.DocumentNode
                                    .QuerySelector("table.table-taxinfo")
                                    .QuerySelector("thead")
                                    .QuerySelector("tr")
                                    .QuerySelector("th")
                                    .QuerySelector("span.copy").InnerText.TrimStart().TrimEnd();

                                    informationCompany.CompanyGetStatus = true;
                                }
                                else
                                {
                                    // The page download failed after a successful search.
                                    informationCompany.CompanyCallbackError = "Kết nối thất bại. Vui lòng thử lại";
                                    informationCompany.CompanyCallbackProxyIp = CompanyCallbackProxyIp;
                                    informationCompany.CompanyGetStatus = false;
                                }
                                break;
                        }
                    }
                    else
                    {
                        // The search post itself failed.
                        informationCompany.CompanyCallbackError = "Kết nối thất bại. Vui lòng thử lại";
                        informationCompany.CompanyCallbackProxyIp = CompanyCallbackProxyIp;
                        informationCompany.CompanyGetStatus = false;
                    }

                }
                else
                {
                    // The token request failed, so neither the search nor the page download is
                    // attempted.
                    informationCompany.CompanyCallbackError = "Kết nối thất bại. Vui lòng thử lại";
                    informationCompany.CompanyCallbackProxyIp = CompanyCallbackProxyIp;
                    informationCompany.CompanyGetStatus = false;
                }

            }
            catch (Exception ex)
            {
                // Any exception in the scraping path leads here. A successful fallback replaces
                // the object entirely, dropping any fields scraped before the failure.
                try
                {
                    informationCompany = GetInformationCompanyByLinkInfo(TaxCode);
                }
                catch (Exception ex1)
                {
                    // If the fallback also throws, the original object is kept and only its error,
                    // proxy-IP and console message are set; the status field is left as it was.
                    informationCompany.CompanyCallbackError = "Có lỗi trong quá trình lấy thông tin.Hãy thử lại";
                    informationCompany.CompanyCallbackProxyIp = CompanyCallbackProxyIp;
                    informationCompany.CompanyCallbackConsole = ex1.Message;
                    return informationCompany;
                }
            }
            return informationCompany;
        }
        /// <summary>
        /// Runs the same three-step flow as the company lookup, with the personal tax-code label
        /// and no representative row.
        /// </summary>
        public static InformationPerson GetInformationPerson(string TaxCode)
        {
            InformationPerson informationPerson = new InformationPerson();
            string PersonCallbackProxyIp = "";
            try
            {
                var request = new HttpRequest();
                request.UserAgent = "Mozilla/5.0 (Macintosh; Intel Mac OS X 10_15_7) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/90.0.4430.93 Safari/537.36";
                var response = request.Post("https://masothue.com/Ajax/Token/", "Content-type", "application/x-www-form-urlencoded; charset=UTF-8");
                string tokenJson = "";

                if (response.IsOK)
                {
                    tokenJson = response.ToString();
                    var tokenReply = JsonConvert.DeserializeObject<dynamic>(tokenJson);
                    // The token string comes from the dynamic JSON indexer; every step up to the
                    // table parsing repeats the company lookup.
                    string token = tokenReply["token"];

                    string postData = $"q={WebUtility.UrlEncode(TaxCode)}&type=auto&token={WebUtility.UrlEncode(token)}&force-search=1";
                    string searchUrl = $"https://masothue.com/Ajax/Search/";

                    response = request.Post(searchUrl, postData, "application/x-www-form-urlencoded; charset=UTF-8");

                    string searchJson = "";
                    if (response.IsOK)
                    {
                        searchJson = response.ToString();
                        var searchReply = JsonConvert.DeserializeObject<dynamic>(searchJson);

                        // Success values are handled the same way as in the company lookup.
                        switch ((int)searchReply["success"])
                        {
                            case 0:
                                informationPerson.PersonCallbackError = "Không tìm thấy thông tin. Vui lòng kiểm tra lại MST";
                                informationPerson.PersonCallbackProxyIp = PersonCallbackProxyIp;
                                informationPerson.PersonGetStatus = false;
                                break;
                            case 1:
                                string pageUrl = $"https://masothue.com/Search/?q={WebUtility.UrlEncode(TaxCode)}&type=auto&token={WebUtility.UrlEncode(token)}&force-search=1";

                                response = request.Get(pageUrl);
                                string pageHtml = "";
                                if (response.IsOK)
                                {
                                    pageHtml = response.ToString();

                                    var doc = new HtmlAgilityPack.HtmlDocument();
                                    Console.Write(doc);
                                    doc.LoadHtml(pageHtml);
                                    var parentNodes = doc.DocumentNode
                                    .QuerySelector("table.table-taxinfo")
                                    .QuerySelector("tbody")
                                    .SelectNodes("tr").ToList();

                                    foreach (var node in parentNodes)
                                    {
                                        // Only the personal tax-code label fills PersonTaxCode;
                                        // the address, phone and update-time rows match the same
                                        // labels as the company lookup.
                                        if (node.SelectSingleNode("td[1]") != null && node.SelectSingleNode("td[1]").InnerText == " Mã số thuế cá nhân")
                                        {
                                            informationPerson.PersonTaxCode = node.SelectSingleNode("td[2]").InnerText.Replace(" ", "");
                                        }
                                        if (node.SelectSingleNode("td[1]") != null && node.SelectSingleNode("td[1]").InnerText == " Địa chỉ")
                                        {
                                            informationPerson.PersonAddress = node.SelectSingleNode("td[2]").InnerText.TrimStart().TrimEnd();
                                        }
                                        if (node.SelectSingleNode("td[1]") != null && node.SelectSingleNode("td[1]").InnerText == " Điện thoại")
                                        {
                                            informationPerson.PersonPhone = node.SelectSingleNode("td[2]").InnerText.Replace(" ", "");
                                        }
                                        if (node.SelectSingleNode("td/em") != null)
                                        {
                                            informationPerson.PersonUpdateTime = "Cập nhật lần cuối vào: " + node.SelectSingleNode("td/em").InnerText;
                                        }
                                    };

                                    // The name is read after the rows, as in the company lookup,
                                    // and a missing header throws into the catch below.
                                    informationPerson.PersonName = doc.DocumentNode
                                    .QuerySelector("table.table-taxinfo")
                                    .QuerySelector("thead")
                                    .QuerySelector("tr")
                                    .QuerySelector("th")
                                    .QuerySelector("span.copy").InnerText.TrimStart().TrimEnd();

                                    informationPerson.PersonGetStatus = true;
                                }
                                else
                                {
                                    informationPerson.PersonCallbackError = "Kết nối thất bại. Vui lòng thử lại";
                                    informationPerson.PersonCallbackProxyIp = PersonCallbackProxyIp;
                                    informationPerson.PersonGetStatus = false;
                                }
                                break;
                        }
                    }
                    else
                    {
                        informationPerson.PersonCallbackError = "Kết nối thất bại. Vui lòng thử lại";
                        informationPerson.PersonCallbackProxyIp = PersonCallbackProxyIp;
                        informationPerson.PersonGetStatus = false;
                    }

                }
                else
                {
                    informationPerson.PersonCallbackError = "Kết nối thất bại. Vui lòng thử lại";
                    informationPerson.PersonCallbackProxyIp = PersonCallbackProxyIp;
                    informationPerson.PersonGetStatus = false;
                }

            }
            catch(Exception ex)
            {
                // Unlike the company lookup there is no fallback: the exception message becomes
                // the error text and the status is false.
                informationPerson.PersonCallbackError = ex.Message;
                informationPerson.PersonCallbackProxyIp = PersonCallbackProxyIp;
                informationPerson.PersonGetStatus = false;
            }
            return informationPerson;
        }
        /// <summary>
        /// Fallback lookup through a JSON REST API, with the tax code placed in the request path.
        /// Replies other than 200 and blank bodies return an object with no fields set; invalid
        /// JSON and other exceptions are rethrown to the caller.
        /// </summary>
        public static InformationCompany GetInformationCompanyByLinkInfo(string TaxCode)
        {
            InformationCompany informationCompany = new InformationCompany();
            try
            {
                var client = new RestClient("https://companyinfo.example");
                var request = new RestRequest("/api/InfoCompany/"+TaxCode+ "?key=YOUR_API_KEY", Method.GET);
                request.RequestFormat = DataFormat.Json;
                IRestResponse response = client.Execute(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    if (!string.IsNullOrWhiteSpace(response.Content))
                    {
                        JObject ComSearchByTaxCode = JObject.Parse(response.Content);
                        // A reply without "code" is not found. A missing "name", "address" or
                        // "director" key makes the indexer return null, so ToString throws, and the
                        // exception is rethrown to the caller.
                        if(ComSearchByTaxCode["code"] != null)
                        {
                            informationCompany.CompanyTaxCode = ComSearchByTaxCode["code"].ToString();
                            informationCompany.CompanyName = ComSearchByTaxCode["name"].ToString();
                            informationCompany.CompanyAddress = ComSearchByTaxCode["address"].ToString();
                            informationCompany.CompanyDelegate = ComSearchByTaxCode["director"].ToString();
                            informationCompany.CompanyGetStatus = true;
                        }
                        else
                        {
                            // A JSON reply without a code key only sets the status to false; no
                            // error text is stored.
                            informationCompany.CompanyGetStatus = false;
                        }
                    }
                    return informationCompany;
                }                
                // A reply other than 200 returns the object as constructed, with no error text.
                return informationCompany;
            }
            catch (Exception ex)
            {
                // Rethrowing lets the inner catch in GetInformationCompany record the failure.
                throw ex;
            }            
        }
    }
}
