/*
 * A Windows Forms window that collects an account serial and password, message text, a phone
 * number, an extension code and an optional schedule time, then calls an `sms.WebService` proxy to
 * query the balance, send, receive or register. Each button handler first calls getValues to copy
 * the controls into the string fields, then passes the serial and a key derived from serial plus
 * password. A result starting with "-" is treated as failure and shown raw in the output box;
 * otherwise a success text is appended. The date picker's Enabled state, flipped by the checkbox,
 * decides whether a send carries a schedule time.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Cryptography;
using newWebservice_simple.sms;
using System.Web;

namespace newWebservice_simple
{
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Nothing here adds to this container, so it stays null and Dispose skips it.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		//序列号，请通过销售人员获取
		private string sn = "SDK-BBX-010-XXXX";
		//密码,请通过销售人员获取
		private string password = "XXXXX";
		//手机号
		private string mobile = "";
		//短信内容
		private string cont = "";
		//扩展码
		private string subcode = "";
		//定时时间
		private string stime = "";
		//访问webservice服务
		private sms.WebService sms = new newWebservice_simple.sms.WebService();

		public Form1()
		{
			// Windows 窗体设计器支持所必需的
			InitializeComponent();
		}

		#region Windows 窗体设计器生成的代码
		//控件的定义
		private System.Windows.Forms.TextBox tex_sn;
		private System.Windows.Forms.TextBox tex_pwd;
		private System.Windows.Forms.RichTextBox rich_output;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btn_getbalance;
		private System.Windows.Forms.Button btn_send;
		private System.Windows.Forms.Button btn_receive;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox tex_subcode;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox tex_mobile;
		private System.Windows.Forms.Label lab_mobile;
		private System.Windows.Forms.RichTextBox rich_content;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.DateTimePicker sch_time;
		private System.Windows.Forms.CheckBox isSchTime;
		private System.Windows.Forms.Button btn_register;
		
		//控件的对应实例化 
		private void InitializeComponent() 
		{
			this.tex_sn = new System.Windows.Forms.TextBox();
			this.tex_pwd = new System.Windows.Forms.TextBox();
			this.rich_output = new System.Windows.Forms.RichTextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btn_getbalance = new System.Windows.Forms.Button();
			this.btn_send = new System.Windows.Forms.Button();
			this.btn_receive = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.tex_subcode = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.tex_mobile = new System.Windows.Forms.TextBox();
			this.lab_mobile = new System.Windows.Forms.Label();
			this.rich_content = new System.Windows.Forms.RichTextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.sch_time = new System.Windows.Forms.DateTimePicker();
			this.isSchTime = new System.Windows.Forms.CheckBox();
			this.btn_register = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//序列号控件定义
			this.tex_sn.Location = new System.Drawing.Point(70, 6);
			this.tex_sn.Name = "tex_sn";
			this.tex_sn.Size = new System.Drawing.Size(117, 21);
			this.tex_sn.TabIndex = 0;
			//密码控件定义
			this.tex_pwd.Location = new System.Drawing.Point(70, 32);
			this.tex_pwd.Name = "tex_pwd";
			this.tex_pwd.Size = new System.Drawing.Size(117, 21);
			this.tex_pwd.TabIndex = 1;
			//执行信息输出控件定义
			this.rich_output.Location = new System.Drawing.Point(20, 201);
			this.rich_output.Name = "rich_output";
			this.rich_output.Size = new System.Drawing.Size(436, 88);
			this.rich_output.TabIndex = 2;
			this.rich_output.Text = "";
			//序列号提示控件定义
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(41, 12);
			this.label1.TabIndex = 3;
			this.label1.Text = "序列号";
			//密码提示控件定义
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 35);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(29, 12);
			this.label2.TabIndex = 4;
			this.label2.Text = "密码";
			//查询余额控件定义
			this.btn_getbalance.Location = new System.Drawing.Point(135, 295);
			this.btn_getbalance.Name = "btn_getbalance";
			this.btn_getbalance.Size = new System.Drawing.Size(75, 23);
			this.btn_getbalance.TabIndex = 5;
			this.btn_getbalance.Text = "查询余额";
			this.btn_getbalance.UseVisualStyleBackColor = true;
			this.btn_getbalance.Click += new System.EventHandler(this.btn_getbalance_Click);
			//发送短信控件定义
			this.btn_send.Location = new System.Drawing.Point(381, 295);
			this.btn_send.Name = "btn_send";
			this.btn_send.Size = new System.Drawing.Size(75, 23);
			this.btn_send.TabIndex = 6;
			this.btn_send.Text = "发送短信";
			this.btn_send.UseVisualStyleBackColor = true;
			this.btn_send.Click += new System.EventHandler(this.btn_send_Click);
			//接收短信控件定义
			this.btn_receive.Location = new System.Drawing.Point(267, 295);
			this.btn_receive.Name = "btn_receive";
			this.btn_receive.Size = new System.Drawing.Size(75, 23);
			this.btn_receive.TabIndex = 7;
			this.btn_receive.Text = "接收短信";
			this.btn_receive.UseVisualStyleBackColor = true;
			this.btn_receive.Click += new System.EventHandler(this.btn_receive_Click);
			//定时时间提示控件定义
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(0, 68);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(53, 12);
			this.label3.TabIndex = 9;
			this.label3.Text = "定时时间";
			//拓展码提示控件定义
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(12, 113);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(0, 12);
			this.label4.TabIndex = 10;
			//扩展码控件定义
			this.tex_subcode.Location = new System.Drawing.Point(70, 116);
			this.tex_subcode.Name = "tex_subcode";
			this.tex_subcode.Size = new System.Drawing.Size(140, 21);
			this.tex_subcode.TabIndex = 12;
			//扩展码提示控件定义
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(11, 125);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(41, 12);
			this.label5.TabIndex = 13;
			this.label5.Text = "扩展码";
			//手机号控件定义
			this.tex_mobile.Location = new System.Drawing.Point(70, 145);
			this.tex_mobile.Name = "tex_mobile";
			this.tex_mobile.Size = new System.Drawing.Size(140, 21);
			this.tex_mobile.TabIndex = 15;
			//手机号提示控件定义
			this.lab_mobile.AutoSize = true;
			this.lab_mobile.Location = new System.Drawing.Point(12, 154);
			this.lab_mobile.Name = "lab_mobile";
			this.lab_mobile.Size = new System.Drawing.Size(41, 12);
			this.lab_mobile.TabIndex = 16;
			this.lab_mobile.Text = "手机号";
			//短信内容控件定义
			this.rich_content.Location = new System.Drawing.Point(252, 9);
			this.rich_content.Name = "rich_content";
			this.rich_content.Size = new System.Drawing.Size(202, 157);
			this.rich_content.TabIndex = 17;
			this.rich_content.Text = "";
			//短信内容提示控件定义
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(193, 26);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(53, 12);
			this.label6.TabIndex = 18;
			this.label6.Text = "短信内容";
			//执行信息提示控件定义
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(18, 177);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(53, 12);
			this.label7.TabIndex = 19;
			this.label7.Text = "执行信息";
			//sch_time控件定义
			this.sch_time.CustomFormat = "yyyy-MM-dd HH:mm:ss";
			this.sch_time.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.sch_time.Location = new System.Drawing.Point(70, 83);
			this.sch_time.Name = "sch_time";
			this.sch_time.Size = new System.Drawing.Size(140, 21);
			this.sch_time.TabIndex = 20;
			//isSchTime控件定义
			this.isSchTime.AutoSize = true;
			this.isSchTime.Location = new System.Drawing.Point(70, 61);
			this.isSchTime.Name = "isSchTime";
			this.isSchTime.Size = new System.Drawing.Size(72, 16);
			this.isSchTime.TabIndex = 21;
			this.isSchTime.Text = "是否定时";
			this.isSchTime.UseVisualStyleBackColor = true;
			this.isSchTime.Click += new System.EventHandler(this.isSchTime_Click);
			//注册控件定义
			this.btn_register.Location = new System.Drawing.Point(20, 295);
			this.btn_register.Name = "btn_register";
			this.btn_register.Size = new System.Drawing.Size(75, 23);
			this.btn_register.TabIndex = 22;
			this.btn_register.Text = "注册";
			this.btn_register.UseVisualStyleBackColor = true;
			this.btn_register.Click += new System.EventHandler(this.btn_register_Click);
			//Form1控件定义
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(474, 327);
			this.Controls.Add(this.btn_register);
			this.Controls.Add(this.isSchTime);
			this.Controls.Add(this.sch_time);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.rich_content);
			this.Controls.Add(this.lab_mobile);
			this.Controls.Add(this.tex_mobile);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.tex_subcode);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.btn_receive);
			this.Controls.Add(this.btn_send);
			this.Controls.Add(this.btn_getbalance);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.rich_output);
			this.Controls.Add(this.tex_pwd);
			this.Controls.Add(this.tex_sn);
			this.Name = "Form1";
			this.Text = "Form1";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Releases the container only on explicit disposal; the base call then disposes the child
		/// controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Runs the message loop until the form closes; Windows Forms needs the STA attribute
			// above for its UI thread.
			Application.Run(new Form1());
		}

		/// <summary>
		/// 查询余额按钮触发事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btn_getbalance_Click(object sender, System.EventArgs e)
		{
			//获取界面消息
			getValues();
			//生成MD5密钥
			string keyValue = getMD5(sn+password);
			// The key is getMD5 of serial followed by password, 32 uppercase hex characters; if
			// hashing throws, the string "0" is sent instead.
			string result = sms.balance(sn,keyValue);
			//返回值为负数即失败
			if(result.StartsWith("-"))
			{
				rich_output.AppendText(result+"\r");
				rich_output.Refresh();
			}
			else
			{
				rich_output.AppendText("余额为:"+result+"条\r");
				rich_output.Refresh();
			}
		}

		/// <summary>
		/// 发送短信按钮触发事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btn_send_Click(object sender, System.EventArgs e)
		{
			//获取界面消息
			getValues();
			//生成MD5密钥
			string keyValue = getMD5(sn+password);
			//记录发送短信开始时间
			long start = System.DateTime.Now.Ticks;
			//调用webservice获取返回结果
			string result = sms.mt(sn,keyValue,mobile,cont,subcode,stime,"");
			//记录发送短信结束时间
			long end = System.DateTime.Now.Ticks;
			// Ticks are 100-nanosecond units, so the difference is the wall time of the blocking
			// service call, and ToString prints it as hours, minutes and seconds with a fraction.
			TimeSpan ts = new TimeSpan(end-start);
			//返回值为负数即失败
			if(result.StartsWith("-"))
			{
				rich_output.AppendText(result+"\r");
				rich_output.Refresh();
			}
			else
			{
				rich_output.AppendText("发送成功\r");
				rich_output.AppendText("发送用时"+ts.ToString()+"s\r");
				rich_output.Refresh();
			}
		}

		/// <summary>
		/// 接收短信按钮触发事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btn_receive_Click(object sender, System.EventArgs e)
		{
			//获取界面消息
			getValues();
			//生成MD5密钥
			string keyValue = getMD5(sn+password);
			//调用webservice获取返回结果
			string result = sms.mo(sn,keyValue);
			//将返回值用换行符分割
			string[] strReceive = result.Split(new char[]{'\n'},StringSplitOptions.RemoveEmptyEntries);
			//获取的短信不为空
			if(strReceive.Length>0)
			{
				rich_output.AppendText("接收信息为:\r");
				rich_output.Refresh();
				//显示接收短信
				for(int i=0;i<strReceive.Length;i++)
				{
					//进行URL解码
					string showResult = HttpUtility.UrlDecode(strReceive[i],System.Text.Encoding.GetEncoding("gb2312"));
					// Each line is URL-decoded with GB2312; blank lines were dropped by the split,
					// so an empty or newline-only result reaches the "no messages" branch instead.
					rich_output.AppendText(showResult+"\r");
					rich_output.Refresh();
				}
			}
			else
			{
				//无短信
				rich_output.AppendText("无可接收信息\r");
			}
		}

		/// <summary>
		/// MD5加密方法,返回需要的密钥
		/// </summary>
		/// <param name="source"></param>
		/// <returns></returns>
		public string getMD5(string source)
		{
			// BitConverter yields pairs like "AB-CD-..." in uppercase; removing the dashes leaves
			// 32 hex characters for the 16-byte hash.
			try
			{
				//创建MD5密钥
				MD5 md5 = new MD5CryptoServiceProvider();
				//进行UTF8编码得到byte[]类型的密文
				byte[] bPwd = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(source));      
				//将得到的密文转换成string类型后去掉"-"
				//返回加密所需要的类型密文
				return BitConverter.ToString(bPwd).Replace("-","");
			}
				//异常返回0
			catch(Exception)
			{
				// Callers do not check for this value and pass it to the service as the key.
				return "0";			
			}	
		}

		/// <summary>
		/// 初始化值
		/// </summary>
		private void getValues()
		{
			sn = tex_sn.Text;
			password = tex_pwd.Text;
			mobile = tex_mobile.Text;
			subcode = tex_subcode.Text;
			//如果需要定时发送
			if(sch_time.Enabled)
			{
				// The picker's custom format gives a four-digit year down to seconds, so that
				// string is sent as is; a disabled picker sends an empty time.
				stime = sch_time.Text;
			}
			else
			{
				stime = "";
			}
			cont = rich_content.Text;
		}

		/// <summary>
		/// 定时发送勾选按钮触发事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void isSchTime_Click(object sender, System.EventArgs e)
		{
			//如果时间栏可用则变为不可用，否则变为可用
			if(sch_time.Enabled)
			{
				// Only Enabled records whether scheduling is on; the checkbox's Checked value is
				// never read, so the two stay in step only because both start off.
				sch_time.Enabled = false;
			}
			else
			{
				sch_time.Enabled = true;
			}
		}

		/// <summary>
		/// 注册按钮触发事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btn_register_Click(object sender, System.EventArgs e)
		{
			//获取界面消息
			getValues();
			// Unlike the other calls, this passes the raw password rather than the MD5 key, along
			// with fixed literal profile values.
			string result = sms.Register(sn,password,"省份","城市","行业","公司名称","联系人","88888888","13088888888",
				"123@mail.example","88888888","公司地址","邮编","");
			//返回值为负数即失败
			if(result.StartsWith("-"))
			{
				rich_output.AppendText(result+"\r");
				rich_output.Refresh();
			}
			else
			{
				rich_output.AppendText("注册成功\r");
				rich_output.Refresh();
			}
		}

		/// <summary>
		/// 窗体初始化触发事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			//光标焦点
			tex_mobile.Focus();
			//初始化账户名序列号密码
			tex_sn.Text = sn;
			// Load runs after InitializeComponent, so the boxes exist and start with the field
			// defaults; the picker starts disabled to match the unchecked box.
			tex_pwd.Text = password;
			//定时时间初始不可用
			sch_time.Enabled = false;
		}
	}
}
