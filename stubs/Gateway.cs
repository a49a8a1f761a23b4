// 短信网关的替身(stand-in)，不是厂商的网关：真正的网关是厂商把短信发到手机的服务器，本机无法获得。
// 这里在本机用 HttpListener 提供同样的 SOAP 1.1 接口(balance、mt、mo、Register)，
// 账户取自 gateway.txt，发出的短信显示在控制台，手机回复由本机请求 /reply 交给替身。
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml;

namespace GatewayStub
{
	public class Gateway
	{
		//账户
		private class Account
		{
			public string password;
			public int balance;
			//等待接收的回复，每条已按GB2312进行URL编码
			public List<string> replies = new List<string>();
		}

		private static Dictionary<string, Account> accounts = new Dictionary<string, Account>();
		private static HttpListener listener = new HttpListener();
		//上一条短信的编号
		private static int lastId = 0;

		public static void Main(string[] args)
		{
			Start();
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>
		/// 读取设置并开始监听
		/// </summary>
		public static void Start()
		{
			string prefix = null;
			foreach(string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gateway.txt")))
			{
				if(line == "" || line.StartsWith("#"))
				{
					continue;
				}
				if(prefix == null)
				{
					prefix = line;
					continue;
				}
				string[] values = line.Split(',');
				Account account = new Account();
				account.password = values[1];
				account.balance = int.Parse(values[2]);
				accounts[values[0]] = account;
			}
			listener.Prefixes.Add(prefix);
			listener.Start();
			Console.WriteLine("短信网关替身已启动: " + prefix);
			Thread thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		private static void Serve()
		{
			while(true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					Handle(context);
				}
				catch(Exception ex)
				{
					Console.WriteLine(ex.Message);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}

		private static void Handle(HttpListenerContext context)
		{
			Account account;
			if(context.Request.Url.AbsolutePath == "/reply")
			{
				//手机回复：/reply?sn=序列号&mobile=手机号&content=内容
				string sn = context.Request.QueryString["sn"];
				if(sn == null || !accounts.TryGetValue(sn, out account))
				{
					Write(context.Response, "text/plain", "-1");
					return;
				}
				string reply = context.Request.QueryString["mobile"] + "," + context.Request.QueryString["content"];
				account.replies.Add(HttpUtility.UrlEncode(reply, Encoding.GetEncoding("gb2312")));
				Console.WriteLine("回复 " + sn + ": " + reply);
				Write(context.Response, "text/plain", "0");
				return;
			}

			XmlDocument doc = new XmlDocument();
			doc.Load(context.Request.InputStream);
			XmlElement call = (XmlElement)doc.SelectSingleNode("/*[local-name()='Envelope']/*[local-name()='Body']/*");
			string method = call.LocalName;
			//参数值，未传为空
			Func<string, string> parameter = name => call[name, "http://tempuri.org/"] == null ? "" : call[name, "http://tempuri.org/"].InnerText;

			string result;
			//注册用明文密码，其余用 序列号+密码 的MD5密钥
			if(!accounts.TryGetValue(parameter("sn"), out account)
				|| parameter("pwd") != (method == "Register" ? account.password : getMD5(parameter("sn") + account.password)))
			{
				result = "-1";
			}
			else if(method == "balance")
			{
				result = account.balance.ToString();
			}
			else if(method == "mt")
			{
				result = Send(account, parameter("mobile"), parameter("content"), parameter("ext"), parameter("stime"), parameter("rrid"));
			}
			else if(method == "mo")
			{
				result = string.Join("\n", account.replies.ToArray());
				account.replies.Clear();
			}
			else if(method == "Register")
			{
				//记录公司资料(密码除外)
				string details = "";
				foreach(XmlNode node in call.ChildNodes)
				{
					details += node.LocalName == "pwd" ? "" : " " + node.LocalName + ":" + node.InnerText;
				}
				Console.WriteLine("注册" + details);
				result = "0";
			}
			else
			{
				context.Response.StatusCode = 404;
				return;
			}
			Write(context.Response, "text/xml; charset=utf-8", "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
				+ "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
				+ "<" + method + "Response xmlns=\"http://tempuri.org/\"><" + method + "Result>" + SecurityElement.Escape(result)
				+ "</" + method + "Result></" + method + "Response></soap:Body></soap:Envelope>");
		}

		/// <summary>
		/// 发送短信：每个号码扣一条，返回短信编号
		/// </summary>
		private static string Send(Account account, string mobile, string content, string ext, string stime, string rrid)
		{
			string[] mobiles = mobile.Split(',');
			foreach(string number in mobiles)
			{
				if(!Regex.IsMatch(number, @"^1\d{10}$"))
				{
					return "-2";
				}
			}
			if(content == "")
			{
				return "-3";
			}
			//定时时间，未定时为当前时间
			DateTime time = DateTime.Now;
			if(stime != "" && !DateTime.TryParseExact(stime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
			{
				return "-5";
			}
			if(account.balance < mobiles.Length)
			{
				return "-4";
			}
			account.balance -= mobiles.Length;
			string id = rrid != "" ? rrid : (++lastId).ToString();
			foreach(string number in mobiles)
			{
				Console.WriteLine("短信 " + id + " 发往 " + number + " 扩展码:" + ext + " "
					+ (stime != "" ? "定时:" : "时间:") + time.ToString("yyyy-MM-dd HH:mm:ss") + " 内容:" + content);
			}
			return id;
		}

		private static void Write(HttpListenerResponse response, string contentType, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			response.ContentType = contentType;
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		private static string getMD5(string source)
		{
			return BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(source))).Replace("-", "");
		}
	}
}
