/*
 * Runs the mobile self-registration page that creates a new student record. Page_Load checks the
 * registration switches and, in WeChat enterprise mode inside the WeChat browser, sends users who
 * are not logged in to the OAuth login. It then fills the lists and custom fields and, on a first
 * load without StudentID, applies the default student type through
 * rblStudentType_SelectedIndexChanged. btnPost_Click collects validation and duplicate messages,
 * inserts the student and stores the dictionary entries. It then binds WeChat where possible and
 * sends the user either to a checked geturl or to the student home page.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using VELLEREN.Kernel;
using System.Data.OleDb;
using static VELLEREN.swq;
using ZXing;
using ZXing.Common;
using System.Data;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile
{
	public partial class allreg : m.staticUserInfo
	{
		public allreg()
		{
			autoMobile = true;
		}

		#region Page_Load
		protected void Page_Load(object sender, EventArgs e)
		{
			// Neither check returns on its own; whether the request stops here is left to
			// Message.Show.
			if (!swq.SupportNetReg)
				Message.Show("软件不支持网上报名！");

			if (!swq.NetReg)
				Message.Show("您没有开启网上报名，请在系统参数里设置！");

			// tr_3 is hidden again at the end of rblStudentType_SelectedIndexChanged, because that
			// handler resets the visibility of every tr_ row from 0 to 57.
			tr_3.Visible = false;//直接隐藏登录卷面号

			//如果系统开启了微信小程序，且用户使用微信手机浏览器，必须验证登录，否则无法注册新生
			if (swq.wx == swq.WX模式.微信企业版)
			{
				if (Request.UserAgent.ToLower().Contains("micromessenger"))
				{
					swq.wxUserInfo user = new swq.wxUserInfo();
					// The current path and query go along as geturl, so the login handler has the
					// address of this page.
					if (!user.Login)
					{
						//验证不通过，跳转到登录页面
						Response.Redirect(swq.SystemVirtualPath + "weixin/oauth_login.ashx?action=go&geturl=" + swq.Web.PathAndQuery());
					}
				}
			}
			//判断是否需要重写网上报名页--start
			switch (swq.VersionType)
			{
				// Only the Advanced edition looks at RewriteStudentForm; every other edition keeps
				// this page.
				case VersionType.Advanced:
					if (swq.RewriteStudentForm)
					{
						toRewritePage();
					}
					break;
			}

			//判断是否需要重写网上报名页--end

			Form.DefaultButton = btnPost.ClientID;

			// These script registrations run on postbacks too, so calendar, plugin and capture
			// support stays on the page after each round trip.
			swq.JScript.swCalendar();
			swq.JScript.VerifyPlugins();
			swq.JScript.RegisteredAvicap();
			swq.JScript.RegisteredFinger();
			// Each text box gets a lookup from one dictionary category; the father and mother unit
			// boxes share one category, as do the three headship boxes.
			swq.Web.setDictionary(tbxGrade, (int)DictionaryItems.年级列表);
			swq.Web.setDictionary(tbxClass, (int)DictionaryItems.班级列表);
			swq.Web.setDictionary(tbxHeadship, (int)DictionaryItems.职务);
			swq.Web.setDictionary(tbxDiploma, (int)DictionaryItems.文化程度);
			swq.Web.setDictionary(tbxFatherUnit, (int)DictionaryItems.父母单位名称);
			swq.Web.setDictionary(tbxMotherUnit, (int)DictionaryItems.父母单位名称);
			swq.Web.setDictionary(tbxFatherHeadship, (int)DictionaryItems.职务);
			swq.Web.setDictionary(tbxMotherHeadship, (int)DictionaryItems.职务);
			swq.Web.setDictionary(tbxSchool, (int)DictionaryItems.学校);

			swq.JScript.wpCalendar();

			if (!IsPostBack)
			{
				Form.DefaultFocus = tbxStudentName.ClientID;

				System.Text.StringBuilder msg = new System.Text.StringBuilder();
				if (swq.Cache.GetMedia().Rows.Count == 0)
				{
					msg.AppendFormat("<a href='{0}'>尚未设置广告媒体</a>。", "../ConsultManage/Media.aspx");
				}

				if (!string.IsNullOrEmpty(Request.QueryString["name"]))
				{
					tbxStudentName.Text = Request.QueryString["name"];
				}

				// Fill adds a 请选择 entry to each list; btnPost_Click treats a selected value of "0"
				// as nothing chosen.
				ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
				ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia(), Rs.Strings.请选择);
				rblStudentType.DataSource = swq.Cache.GetStuRole();
				// DataBind has to run before the Selected calls below, or the lists would have no
				// items to select from.
				DataBind();

				// 自定义字段显示控制
				DataTable dt = db.CustomFields.GetCustomFields("Student");
				// Only CustomIndex values 1 to 5 map to the c1–c5 rows; other indexes are ignored.
				// On a new registration with a default student type, the role handler later
				// overwrites this visibility.
				foreach (DataRow dr in dt.Rows)
				{
					switch ((int)dr["CustomIndex"])
					{
						case 1:
							c1.Visible = swq.Data.GetBoolean(dr["CustomState"]);
							tbxCustom1.Width = new Unit((int)dr["CustomWidth"]);
							labCustom1.Text = dr["CustomName"].ToString();
							break;
						case 2:
							c2.Visible = swq.Data.GetBoolean(dr["CustomState"]);
							tbxCustom2.Width = new Unit((int)dr["CustomWidth"]);
							labCustom2.Text = dr["CustomName"].ToString();
							break;
						case 3:
							c3.Visible = swq.Data.GetBoolean(dr["CustomState"]);
							tbxCustom3.Width = new Unit((int)dr["CustomWidth"]);
							labCustom3.Text = dr["CustomName"].ToString();
							break;
						case 4:
							c4.Visible = swq.Data.GetBoolean(dr["CustomState"]);
							tbxCustom4.Width = new Unit((int)dr["CustomWidth"]);
							labCustom4.Text = dr["CustomName"].ToString();
							break;
						case 5:
							c5.Visible = swq.Data.GetBoolean(dr["CustomState"]);
							tbxCustom5.Width = new Unit((int)dr["CustomWidth"]);
							labCustom5.Text = dr["CustomName"].ToString();
							break;
					}
				}


				swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
				swq.Web.Selected(ddlMedia, Request.QueryString["MediaID"]);
				// A missing parameter counts as "1", so the school list is locked only when
				// s_state is exactly "0"; m_state below works the same way for the media list.
				if ((Request.QueryString["s_state"] ?? "1") == "0")
				{
					ddlSchool.Enabled = false;
				}

				if ((Request.QueryString["m_state"] ?? "1") == "0")
				{
					ddlMedia.Enabled = false;
				}


				// The new-registration path: the proposed number is only shown, and btnPost_Click
				// asks for a fresh one when it saves.
				if (Request.QueryString["StudentID"] == null)
				{
					swq.JScript.AddressInit("", "", "");
					int maxID = db.Student.GetMaxStudentID(cDateTime.Now.Year);
					tbxStudentID.Text = maxID.ToString();
					rblSex.Items.FindByValue("0").Selected = true;

					//获取默认学员类型
					DataRow[] defaultRoles = swq.Cache.GetStuRole().Select("DefaultRole = 1");
					DataRow dr = defaultRoles.Length > 0 ? defaultRoles[0] : null;
					if (dr != null)
					{
						swq.Web.Selected(rblStudentType, dr["StuRoleID"]);
					}
					// The handler is called directly because no change event fires on the first
					// render, and the field rows must still match the selected type.
					if (rblStudentType.SelectedItem != null)
					{
						rblStudentType_SelectedIndexChanged(rblStudentType, new EventArgs());
					}
				}
			}
			else
			{
				// 地址自动初始化
				swq.JScript.AddressInit(Request.Form["ddlProvince"], Request.Form["ddlCity"], Request.Form["ddlArea"]);
			}
		}
		#endregion

		#region btnPost_Click
		protected void btnPost_Click(object sender, EventArgs e)
		{
			// Every check below adds to tips; CallValidate then decides whether the insert goes
			// ahead.
			var tips = new Message(true);

			if (tbxStudentName.Text.Trim() == "")
			{
				tips.Add(Rs.Messages.请输入姓名);
			}

			if (ddlSchool.SelectedItem == null || ddlSchool.SelectedItem.Value == "0")
			{
				tips.Add(Rs.Messages.请选择校区);
			}

			if (ddlMedia.SelectedItem == null || ddlMedia.SelectedItem.Value == "0")
			{
				tips.Add(Rs.Messages.请选择获知广告的方式);
			}


			// Any match on name, phones, email, QQ or ID card adds a count line and one line per
			// match. The name and number in these lines are masked through PrivacyName.
			DataTable dt = StudentManager.Repeat.GetStudent(tbxStudentName.Text, tbxTel.Text, tbxPhone.Text, tbxTel1.Text, tbxTel2.Text, tbxTel3.Text, tbxEmail.Text, tbxQQ.Text, tbxIDcard.Text.Trim());
			if (dt.Rows.Count > 0)
			{
				tips.Add(string.Format("发现重复信息，正式{0}条。", dt.Rows.Count));
			}

			foreach (DataRow dr in dt.Rows)
			{
				tips.Add(string.Format("正式学员：{0} 学号：{1} 顾问：{2}", PrivacyName(dr["StudentName"].ToString(), 1), PrivacyName(dr["StudentID"], 3), dr["ConsultantName"].ToString()));
			}
			//判断手机和电话是否有一个不为空
			if (tbxTel.Text.Trim() == "" && tbxPhone.Text.Trim() == "")
				tips.Add(Rs.Messages.电话或手机至少填写一个);

			// 试用版不能添加超过系统限定的学员数
			if ((swq.VersionType == VersionType.Trial) && string.IsNullOrEmpty(Request.QueryString["StudentID"]))
			{
				// For a trial new registration, with MaxStudentCount 50 and 50 Student rows, 50 >=
				// 50 adds the limit message.
				if (db.GetCount("Student") >= swq.MaxStudentCount)
					tips.Add(Rs.Messages.学员数超);
			}

			if (tips.CallValidate())
			{

				// With a StudentID in the query nothing is saved; only new registrations are
				// handled.
				if (Request.QueryString["StudentID"] == null)
				{
					VerifyPost();
					byte[] bph;
					bph = GetPhotoBytes();

					// The ID is read again at save time rather than taken from tbxStudentID, since
					// the number shown at first load may already be in use by now.
					int studentID = db.Student.GetMaxStudentID(cDateTime.Now.Year);
					string pass = tbxPassword.Text.Trim();
					// The stored password is worked out by GetStuDefPassword from the typed
					// password, birthday, phone and telephone.
					pass = swq.Tools.GetStuDefPassword(studentID, pass, tbxBirthday.Text, tbxPhone.Text, tbxTel.Text);
					
					// Arguments are positional and must follow the order of InsertStudentTran's
					// parameters. A missing photo becomes DBNull, and the 2 marks the record as
					// registered online.
					db.Student.InsertStudentTran(studentID,
							tbxStudentName.Text.Trim(),
							swq.Tools.GetPYString(tbxStudentName.Text.Trim()),
							tbxByname.Text.Trim(),
							tbxAppellation.Text.Trim(),
							int.Parse(rblSex.SelectedValue),
							int.Parse(rblStudentType.SelectedValue),
							swq.Tools.GetBirthday(tbxBirthday.Text.Trim(), tbxIDcard.Text.Trim()),
							int.Parse(ddlSchool.SelectedValue),
							ddlSchool.SelectedItem.Text,
							bph == null ? Convert.DBNull : bph,
							pass,
							0,
							cDateTime.Now.ToString(),

							swq.Tools.ToDBC(tbxTel.Text.Trim()),
							swq.Tools.ToDBC(tbxPhone.Text.Trim()),
							swq.Tools.ToDBC(tbxTel1.Text.Trim()),
							swq.Tools.ToDBC(tbxTel2.Text.Trim()),
							swq.Tools.ToDBC(tbxTel3.Text.Trim()),
							swq.Tools.ToDBC(tbxQQ.Text.Trim()),
							swq.Tools.ToDBC(tbxEmail.Text.Trim()),
							tbxHomeAddress.Text.Trim(),
							swq.Tools.ToDBC(tbxPostCode.Text),
							tbxSchool.Text.Trim(),
							tbxGrade.Text.Trim(),
							tbxClass.Text.Trim(),
							tbxCompany.Text.Trim(),
							tbxHeadship.Text.Trim(),
							tbxDiploma.Text.Trim(),
							Convert.DBNull,
							1,
							tbxFatherName.Text.Trim(),
							swq.Tools.ToDBC(tbxFatherPhone.Text),
							tbxFatherUnit.Text.Trim(),
							tbxFatherHeadship.Text.Trim(),
							tbxMotherName.Text.Trim(),
							swq.Tools.ToDBC(tbxMotherPhone.Text),
							tbxMotherUnit.Text.Trim(),
							tbxMotherHeadship.Text.Trim(),
							swq.Tools.ToDBC(tbxIDcard.Text.Trim()),
							tbxCustom1.Text.Trim(),
							tbxCustom2.Text.Trim(),
							tbxCustom3.Text.Trim(),
							tbxCustom4.Text.Trim(),
							tbxCustom5.Text.Trim(),
							swq.Tools.ToDBC(tbxSignInID.Text.Trim()),
							1,
							db.Users.GetNormalTrueName(1),
							int.Parse(ddlMedia.SelectedValue),
							ddlMedia.SelectedItem.Text,
							tbxRemark.Text.Trim(),
							Convert.DBNull,
							0,
							"",
							1,
							db.GetValue("Users", "TrueName", "UserID", 1).ToString(),
							tbxCountry.Text.Trim(),
							tbxNation.Text.Trim(),
							Request.Form["ddlProvince"] ?? "",
							Request.Form["ddlCity"] ?? "",
							Request.Form["ddlArea"] ?? "",
							tbxStreet.Text.Trim(),
							tbxConsignee.Text.Trim(),
							tbxConsigneePhone.Text.Trim(),
							tbxWeiXin.Text.Trim(),
							swq.Tools.GetInt(tbxHeight.Text),
							swq.Tools.GetInt(tbxWeight.Text),
							int.Parse(ddlLockState.SelectedValue),
							2,//online
							string.IsNullOrEmpty(Request.QueryString["PotentialID"]) ? 0 : int.Parse(Request.QueryString["PotentialID"]));



					swq.SystemMsg.Event_Reg(studentID, UserInfo.SchoolID, UserInfo.UserID);//学员自主注册

					#region MyRegion

					// Joins the typed values into ';'-separated text‖number pairs. For grade "A"
					// and class "B" the string starts "A‖3;B‖4;". The three headship boxes all use
					// 5, and the two parent units use 7.
					string dictionarykey = string.Format("{0}‖3;{1}‖4;{2}‖5;{3}‖5;{4}‖5;{5}‖7;{6}‖7;{7}‖8",
						tbxGrade.Text.Trim(),//‖3   
						tbxClass.Text.Trim(),//‖4
						tbxHeadship.Text.Trim(),//‖5
						tbxFatherHeadship.Text.Trim(),//‖5
						tbxMotherHeadship.Text.Trim(),//‖5
						tbxFatherUnit.Text.Trim(),
						tbxMotherUnit.Text.Trim(),
						tbxSchool.Text.Trim()
						);
					db.Dictionary.setDictionary(dictionarykey);
					// The cached dictionary is dropped so the next read loads the entries just
					// written.
					swq.Cache.RemoveCache("caDictionary");
					#endregion

					/***微信自动绑定****************************/
					if (swq.wx == swq.WX模式.微信企业版)
					{
						// 判断是否在微信手机浏览器中打开，否则不绑定微信
						if (Request.UserAgent.ToLower().Contains("micromessenger"))
						{
							swq.wxUserInfo user = new swq.wxUserInfo();
							if (user.Login)
							{
								// A missing Unionid is stored as an empty string; the student's
								// password is saved with the binding.
								db.wx_Binds.AddBindTran(user.Openid, user.Unionid ?? "", user.Nickname, studentID, tbxStudentName.Text.Trim(), pass, cDateTime.Now.ToString(), user.Sex, user.Headimgurl, user.Province, user.City, user.Country, 1 /* 同 Mobile/reg.aspx.cs 的自动绑定 */);

								//学员绑定微信后，更新微信标识字段
								db.exc(string.Format("Update Student set wxState = 1 where StudentID={0}", studentID));
								//注册完成之后，更新赠券的StudentID
								db.exc("Update wx_Coupon set StudentID = " + studentID + " where wx_Coupon.StudentID= 0 and wx_Coupon.openid=?", new OleDbParameter("@openid", user.Openid));


							}
						}
					}

					string ss = string.Format("您的学号为{0}，初始密码为您的手机号码后六位。请认真牢记！！", studentID);
					// geturl is used as the redirect only if IsLocalUrl accepts it; otherwise the
					// user lands on Student/index.aspx.
					if (IsLocalUrl(Request.QueryString["geturl"]))
						Message.Show("报名成功。" + ss, Request.QueryString["geturl"], MessageMode.Script, true);
					else
					{
						#region MyRegion

						swq.StuInfo info2 = new swq.StuInfo();
						info2.StudentID = studentID;
						// The password is hashed with Md5 and then again with Md5_32.
						info2.Password = swq.Tools.Md5_32(swq.Tools.Md5(pass));
						info2.StudentName = db.GetValue("Student", "StudentName", "StudentID", studentID.ToString()).ToString();

						db.Student.LoginLog(studentID);
						FaceManager.delFace(studentID.ToString());
						#endregion
						Message.Show("报名成功。" + ss, "Student/index.aspx", MessageMode.Script, true);

					}
				}

			}
		}
		#endregion

		#region IsLocalUrl
		private bool IsLocalUrl(string url)
		{
			if (string.IsNullOrEmpty(url))
				return false;
			foreach (char ch in url)
			{
				if (char.IsControl(ch) || char.IsWhiteSpace(ch) || ch == '\'' || ch == '"' || ch == '\\' || ch == '<' || ch == '>')
					return false;
			}
			if (url.StartsWith("//"))
				return false;
			Uri target;
			if (!Uri.TryCreate(Request.Url, url, out target))
				return false;
			return (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
				&& string.Equals(target.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
		}
		#endregion

		#region GetPhotoBytes
		private byte[] GetPhotoBytes()
		{
			byte[] bph = null;
			// An uploaded file comes before the base64 string in imgByteString; only when no file
			// is chosen is the hidden field decoded.
			if (fileImage.Value != "")
			{
				ImageUpload iu = new ImageUpload();
				// The upload is reduced to a thumbnail sized by PicWidth and PicHeight before its
				// bytes are taken.
				iu.UpMode = ImageUpload.ImageUpMode.ThumbnailImage;
				iu.ThumbnailImageWidth = swq.PicWidth;
				iu.ThumbnailImageHeight = swq.PicHeight;
				iu.PostedFile = fileImage.PostedFile;
				bph = iu.GetBytes();
				// The preview is shown only when the upload gave bytes.
				if (bph != null)
				{
					__mt_Preview.Visible = true;
					__mt_Preview.ImageUrl = fileImage.Value;
				}
			}
			else
			{
				if (imgByteString.Value.Trim() != "")
				{
					bph = Convert.FromBase64String(imgByteString.Value);
				}
			}
			return bph;
		}
		#endregion

		#region rblStudentType_SelectedIndexChanged
		/// <summary>
		/// Loads the selected role and reads its FieldStates list through StringID. Each row tr_i
		/// is shown only if i is listed, and the numbers 101–105 switch c1–c5.
		/// </summary>
		protected void rblStudentType_SelectedIndexChanged(object sender, EventArgs e)
		{
			DataTable dt = db.StuRole.GetStuRole(int.Parse(rblStudentType.SelectedValue));
			String fieldStates = dt.Rows[0]["FieldStates"].ToString();
			// An empty FieldStates keeps the StringID made by the parameterless constructor
			// instead of parsing.
			StringID sb = new StringID();
			if (!string.IsNullOrEmpty(fieldStates))
			{
				sb = new StringID(fieldStates);
			}

			// Rows with no matching control are skipped, so gaps in the tr_ numbering do no harm.
			for (int i = 0; i < 58; i++)
			{
				Control c = this.Page.FindControl("tr_" + i);
				if (c != null) c.Visible = sb.Items.Contains(i);
			}

			/*报名表上方联系方式（自定义数据子项）*/
			c1.Visible = sb.Items.Contains(101);
			c2.Visible = sb.Items.Contains(102);
			c3.Visible = sb.Items.Contains(103);
			c4.Visible = sb.Items.Contains(104);
			c5.Visible = sb.Items.Contains(105);

			Control control = this.Page.FindControl("tr_26");
			if (control != null && control.Visible)
			{
				// The key check keeps the startup script from being registered twice when this
				// handler runs more than once in a request.
				if (!this.Page.ClientScript.IsStartupScriptRegistered("__mt_js_addressInit_state"))
				{
					string script = @"__addressInit = true;";
					this.Page.ClientScript.RegisterStartupScript(typeof(string), "__mt_js_addressInit_state", script, true);
				}
			}

			tr_3.Visible = false;//直接隐藏登录卷面号
		}
		#endregion
	}

}
