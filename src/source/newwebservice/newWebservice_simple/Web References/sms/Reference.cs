/*
 * Calls the SMS gateway's SOAP 1.1 web service (balance, send, receive and register) and returns
 * its replies as strings. The constructor takes the service URL from the app setting named after
 * this class, if that setting exists. Each method packs its arguments in the order they are
 * declared, calls Invoke and casts the first value returned to a string. Gateway result codes
 * arrive as ordinary strings, so callers must check them.
 */
using System.Configuration;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace newWebservice_simple.sms
{
	/// <summary>
	/// 短信网关webservice的代理类(SOAP 1.1)
	/// </summary>
	[WebServiceBinding(Name="WebServiceSoap", Namespace="http://tempuri.org/")]
	public class WebService : SoapHttpClientProtocol
	{
		public WebService()
		{
			//服务地址取自App.config
			string urlSetting = ConfigurationManager.AppSettings["newWebservice_simple.sms.WebService"];
			// When the setting is missing, Url keeps the base class default, so callers must set
			// Url themselves, as the tests do.
			if(urlSetting != null)
			{
				this.Url = urlSetting;
			}
		}

		/// <summary>
		/// 查询余额
		/// </summary>
		[SoapDocumentMethod("http://tempuri.org/balance")]
		public string balance(string sn, string pwd)
		{
			// Invoke maps array elements to the SOAP parameters by position, so the order must
			// follow the method signature; element 0 is the returned Result.
			return (string)this.Invoke("balance", new object[] {sn, pwd})[0];
		}

		/// <summary>
		/// 发送短信
		/// </summary>
		[SoapDocumentMethod("http://tempuri.org/mt")]
		public string mt(string sn, string pwd, string mobile, string content, string ext, string stime, string rrid)
		{
			// The seven values go out in signature order, so reordering the parameters changes
			// what the gateway receives.
			return (string)this.Invoke("mt", new object[] {sn, pwd, mobile, content, ext, stime, rrid})[0];
		}

		/// <summary>
		/// 接收短信
		/// </summary>
		[SoapDocumentMethod("http://tempuri.org/mo")]
		public string mo(string sn, string pwd)
		{
			return (string)this.Invoke("mo", new object[] {sn, pwd})[0];
		}

		/// <summary>
		/// 注册
		/// </summary>
		[SoapDocumentMethod("http://tempuri.org/Register")]
		public string Register(string sn, string pwd, string province, string city, string trade, string entname, string linkman,
			string phone, string mobile, string email, string fax, string address, string postcode, string sign)
		{
			return (string)this.Invoke("Register", new object[] {sn, pwd, province, city, trade, entname, linkman,
				phone, mobile, email, fax, address, postcode, sign})[0];
		}
	}
}
