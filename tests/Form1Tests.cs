/*
 * xUnit tests that drive Form1 through its controls against the local gateway stub, which the
 * static constructor starts once. Open creates and shows a form, points its private proxy at the
 * configured URL and fills in the serial and password. Click clears the output box, clicks a
 * button and returns what the form wrote. The stub keeps its accounts in static fields, so
 * balances and waiting replies carry over from one test to the next within a run. Most checks look
 * at the prefix of the output text or at what the stub prints to the console.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GatewayStub;
using newWebservice_simple.sms;
using Xunit;

namespace newWebservice_simple.Tests
{
	/// <summary>
	/// 各按钮的测试：显示窗体，填写界面，点击按钮，读取执行信息；网关为 stubs/ 的替身
	/// </summary>
	public class Form1Tests
	{
		//gateway.txt 中的账户
		private const string SN = "SDK-TEST-001";
		private const string PWD = "Test.1234";

		//测试进程中读不到App.config，代理的地址按程序的App.config设置
		private static readonly string Url = ConfigurationManager.OpenExeConfiguration(typeof(Form1).Assembly.Location)
			.AppSettings.Settings["newWebservice_simple.sms.WebService"].Value;

		/// <summary>
		/// A static constructor runs once, before the first test in this class, so the listener and
		/// the accounts from gateway.txt are set up a single time per run.
		/// </summary>
		static Form1Tests()
		{
			Gateway.Start();
		}

		/// <summary>
		/// The proxy field is found by the name "sms"; if Form1 renames that field, GetField
		/// returns null and the cast line throws.
		/// </summary>
		private static Form1 Open(string sn, string pwd)
		{
			Form1 form = new Form1();
			form.Show();
			((WebService)typeof(Form1).GetField("sms", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Url = Url;
			form.Controls["tex_sn"].Text = sn;
			form.Controls["tex_pwd"].Text = pwd;
			return form;
		}

		//清空执行信息，点击按钮，返回执行信息
		private static string Click(Form1 form, string button)
		{
			form.Controls["rich_output"].Text = "";
			((Button)form.Controls[button]).PerformClick();
			return form.Controls["rich_output"].Text;
		}

		private static int Balance(Form1 form)
		{
			// If the output does not match the pattern, the group value is empty and int.Parse
			// throws, so a failed balance query fails the calling test.
			return int.Parse(Regex.Match(Click(form, "btn_getbalance"), @"^余额为:(\d+)条").Groups[1].Value);
		}

		[Fact]
		public void Start_ShowsCodeAccount_PickerDisabled_CursorInMobile()
		{
			using(Form1 form = new Form1())
			{
				form.Show();
				Assert.Equal("SDK-BBX-010-XXXX", form.Controls["tex_sn"].Text);
				Assert.Equal("XXXXX", form.Controls["tex_pwd"].Text);
				Assert.False(form.Controls["sch_time"].Enabled);
				// The cursor is expected in the mobile box as soon as the form is shown.
				Assert.Same(form.Controls["tex_mobile"], form.ActiveControl);
			}
		}

		[Fact]
		public void Schedule_TickEnablesPickerAndSendsItsTime_UntickDisables()
		{
			using(Form1 form = Open(SN, PWD))
			{
				CheckBox box = (CheckBox)form.Controls["isSchTime"];
				// A checkbox has no PerformClick, so the protected OnClick is called through
				// reflection; the virtual call reaches the checkbox's own override, so the box
				// toggles as it would for a user click.
				MethodInfo click = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
				click.Invoke(box, new object[] {EventArgs.Empty});
				Assert.True(form.Controls["sch_time"].Enabled);
				((DateTimePicker)form.Controls["sch_time"]).Value = new DateTime(2030, 1, 2, 3, 4, 5);
				form.Controls["tex_mobile"].Text = "13800000001";
				form.Controls["rich_content"].Text = "定时";
				// The stub prints the scheduled time only to the console, so console output is
				// captured here and put back in finally for the other tests.
				TextWriter console = Console.Out;
				StringWriter shown = new StringWriter();
				Console.SetOut(shown);
				try
				{
					Assert.StartsWith("发送成功", Click(form, "btn_send"));
					// The stub prints "定时:" only when stime is not empty, so this shows that the
					// form sent the picker's value in the yyyy-MM-dd HH:mm:ss format.
					Assert.Contains("定时:2030-01-02 03:04:05", shown.ToString());
					click.Invoke(box, new object[] {EventArgs.Empty});
					Assert.False(form.Controls["sch_time"].Enabled);
					Assert.StartsWith("发送成功", Click(form, "btn_send"));
					// The second send prints "时间:", so exactly one "定时:" proves that unticking the
					// box stops the time from being sent.
					Assert.Single(Regex.Matches(shown.ToString(), "定时:"));
				}
				finally
				{
					Console.SetOut(console);
				}
			}
		}

		[Fact]
		public void Register_TypedAccountSucceeds_WrongPasswordGivesCode()
		{
			using(Form1 form = Open(SN, PWD))
			{
				// Register is checked against the plain password, while the other calls use the
				// MD5 key.
				Assert.StartsWith("注册成功", Click(form, "btn_register"));
				form.Controls["tex_pwd"].Text = "wrong";
				Assert.StartsWith("-1", Click(form, "btn_register"));
			}
		}

		[Fact]
		public void Balance_ShowsCount_WrongPasswordGivesCode()
		{
			using(Form1 form = Open(SN, PWD))
			{
				Assert.Matches(@"^余额为:\d+条", Click(form, "btn_getbalance"));
				form.Controls["tex_pwd"].Text = "wrong";
				Assert.StartsWith("-1", Click(form, "btn_getbalance"));
			}
		}

		[Fact]
		public void Send_ToTwoNumbersWithExtension_LowersBalanceByTwo()
		{
			using(Form1 form = Open(SN, PWD))
			{
				// The balance is read first because other tests also spend from this account; for
				// example, 100 before and two numbers leave 98.
				int before = Balance(form);
				form.Controls["tex_mobile"].Text = "13800000001,13800000002";
				form.Controls["tex_subcode"].Text = "01";
				form.Controls["rich_content"].Text = "你好";
				string output = Click(form, "btn_send");
				Assert.StartsWith("发送成功", output);
				Assert.Contains("发送用时", output);
				Assert.Equal(before - 2, Balance(form));
			}
		}

		[Fact]
		public void Send_EmptyMobileOrContentOrTooLittleBalance_GivesCodes()
		{
			using(Form1 form = Open(SN, PWD))
			{
				form.Controls["rich_content"].Text = "你好";
				// An empty mobile box splits into one empty string, which fails the 11-digit
				// pattern, so the stub returns -2.
				Assert.StartsWith("-2", Click(form, "btn_send"));
				form.Controls["tex_mobile"].Text = "13800000001";
				form.Controls["rich_content"].Text = "";
				// Content is checked only after every number passes, so a valid number is needed
				// for this to give -3.
				Assert.StartsWith("-3", Click(form, "btn_send"));
			}
			//该账户余额为1条
			using(Form1 form = Open("SDK-TEST-002", "Test.5678"))
			{
				form.Controls["tex_mobile"].Text = "13800000001,13800000002";
				form.Controls["rich_content"].Text = "你好";
				// Two numbers cost 2 and this account holds 1, so the stub refuses the send with
				// -4 before charging anything.
				Assert.StartsWith("-4", Click(form, "btn_send"));
			}
		}

		[Fact]
		public void Receive_DecodesChineseReplies_ThenNoneWaiting()
		{
			using(Form1 form = Open(SN, PWD))
			using(WebClient client = new WebClient())
			{
				//手机回复交给替身
				string url = new Uri(new Uri(Url), "/reply?sn=" + SN).ToString();
				// The stub stores each reply URL-encoded as GB2312, so the check below shows that
				// the form decodes Chinese text correctly.
				client.DownloadString(url + "&mobile=13800000001&content=" + Uri.EscapeDataString("收到，谢谢"));
				client.DownloadString(url + "&mobile=13800000002&content=ok");
				// The replies must come back in the order they were posted, one "mobile,content"
				// per line.
				Assert.Equal("接收信息为:\n13800000001,收到，谢谢\n13800000002,ok\n", Click(form, "btn_receive").Replace("\r", "\n"));
				// The stub empties the waiting list after each receive, so the second call finds
				// nothing.
				Assert.StartsWith("无可接收信息", Click(form, "btn_receive"));
			}
		}

		[Fact]
		public void GetMD5_IsUppercaseHexOfUtf8()
		{
			using(Form1 form = new Form1())
			{
				// The hash is expected in uppercase hex without dashes, the same form the stub
				// builds from serial plus password to check the pwd of every call except Register.
				Assert.Equal("E10ADC3949BA59ABBE56E057F20F883E", form.getMD5("123456"));
			}
		}
	}
}
