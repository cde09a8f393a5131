/*
 * Backs the user settings panel: it copies the cached user and account data and the INI system
 * settings into bindable properties. It also exposes commands that change those settings, edit the
 * nickname, open the password, WeChat and phone dialogs, check for a new version and run a system
 * initialization. The constructor calls InitBaseInfo and then RegisterCommand, both virtual, so a
 * subclass can extend either. On/off settings are shown as pairs of QX/DK visibilities, which
 * SysSetting flips and saves to the INI or, for audit, to the server through SetAudit. Server
 * calls run on a Task whose Result is read at once, so each command waits for its answer before
 * updating AppDataCache and the view.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MIVOVEX.BLL;
using MIVOVEX.Client.Helper;
using MIVOVEX.Client.Helper.VersionBase;
using MIVOVEX.Client.View;
using MIVOVEX.Common;
using MIVOVEX.Common.API;
using MIVOVEX.Entity;
using MIVOVEX.SokCall;
using GalaSoft.MvvmLight.Command;

namespace MIVOVEX.Client.ViewModel
{
    /// <summary>
    /// 用户设置AvalonDock里的界面按钮信息
    /// </summary>
    public abstract class BaseUserSettingViewModel : BaseViewModel
    {
        /// <summary>
        /// The QX/DK visibility pairs below are assigned together as opposites, one Visible and one
        /// Collapsed. The code shows the DK element while a setting is on and the QX element while
        /// it is off; for example, WxBind true makes DKAuthVisi Visible, and autoaudit true makes
        /// DKAuditVisi Visible.
        /// </summary>
        private Visibility qXAuthVisi;
        /// <summary>
        /// 取消微信免登录是否显示
        /// </summary>
        public Visibility QXAuthVisi {
            get {
                return qXAuthVisi;
            }
            set {
                qXAuthVisi = value;
                RaisePropertyChanged("QXAuthVisi");
            }
        }

        private Visibility dKAuthVisi;
        /// <summary>
        /// 开启微信免登录是否显示
        /// </summary>
        public Visibility DKAuthVisi {
            get {
                return dKAuthVisi;
            }
            set {
                dKAuthVisi = value;
                RaisePropertyChanged("DKAuthVisi");
            }
        }

        /// <summary>
        /// Filled in InitBaseInfo as "V" followed by AppDataCache.Version.
        /// </summary>
        private String mivoVexVersion;
        /// <summary>
        /// 软件版本号
        /// </summary>
        public String MIVOVEXVersion {
            get {
                return mivoVexVersion;
            }
            set {
                mivoVexVersion = value;
                RaisePropertyChanged("MIVOVEXVersion");
            }
        }


        private Visibility buyBtnVisi;
        /// <summary>
        /// 购买按钮是否显示
        /// </summary>
        public Visibility BuyBtnVisi {
            get {
                return buyBtnVisi;
            }
            set {
                buyBtnVisi = value;
                RaisePropertyChanged("BuyBtnVisi");
            }
        }

        private Visibility qXStartVisi;
        /// <summary>
        /// 开启开机启动是否显示
        /// </summary>
        public Visibility QXStartVisi {
            get {
                return qXStartVisi;
            }
            set {
                qXStartVisi = value;
                RaisePropertyChanged("QXStartVisi");
            }
        }

        private Visibility dKStartVisi;
        /// <summary>
        /// 开启开机启动是否显示
        /// </summary>
        public Visibility DKStartVisi {
            get {
                return dKStartVisi;
            }
            set {
                dKStartVisi = value;
                RaisePropertyChanged("DKStartVisi");
            }
        }

        private Visibility qXAutoVisi;
        /// <summary>
        /// 取消自动登录是否显示
        /// </summary>
        public Visibility QXAutoVisi {
            get {
                return qXAutoVisi;
            }
            set {
                qXAutoVisi = value;
                RaisePropertyChanged("QXAutoVisi");
            }
        }

        private Visibility dKAutoVisi;
        /// <summary>
        /// 开启自动登录是否显示
        /// </summary>
        public Visibility DKAutoVisi {
            get {
                return dKAutoVisi;
            }
            set {
                dKAutoVisi = value;
                RaisePropertyChanged("DKAutoVisi");
            }
        }

        private Visibility qXRememberVisi;
        /// <summary>
        /// 取消记住密码是否显示
        /// </summary>
        public Visibility QXRememberVisi {
            get {
                return qXRememberVisi;
            }
            set {
                qXRememberVisi = value;
                RaisePropertyChanged("QXRememberVisi");
            }
        }

        private Visibility dKRememberVisi;
        /// <summary>
        /// 开启记住密码是否显示
        /// </summary>
        public Visibility DKRememberVisi {
            get {
                return dKRememberVisi;
            }
            set {
                dKRememberVisi = value;
                RaisePropertyChanged("DKRememberVisi");
            }
        }


        private Visibility qXAuditVisi;
        /// <summary>
        /// 关闭自动审核是否显示
        /// </summary>
        public Visibility QXAuditVisi {
            get {
                return qXAuditVisi;
            }
            set {
                qXAuditVisi = value;
                RaisePropertyChanged("QXAuditVisi");
            }
        }

        private Visibility dKAuditVisi;
        /// <summary>
        /// 开启自动审核是否显示
        /// </summary>
        public Visibility DKAuditVisi {
            get {
                return dKAuditVisi;
            }
            set {
                dKAuditVisi = value;
                RaisePropertyChanged("DKAuditVisi");
            }
        }

        private String nickName;
        /// <summary>
        /// 用户昵称
        /// </summary>
        public String NickName {
            get {
                return nickName;
            }
            set {
                nickName = value;
                RaisePropertyChanged("NickName");
            }
        }


        /// <summary>
        /// Display form of NickName: names longer than five characters keep their first five plus
        /// "...", so "abcdefg" becomes "abcde...". InitBaseInfo and SaveNickNameCommand compute it,
        /// while EditNickNameCommand sets it to the full name.
        /// </summary>
        private String shortNickName;
        /// <summary>
        /// 用户昵称（缩略）
        /// </summary>
        public String ShortNickName {
            get {
                return shortNickName;
            }
            set {
                shortNickName = value;
                RaisePropertyChanged("ShortNickName");
            }
        }

        private String userAccount;
        /// <summary>
        /// 用户账户
        /// </summary>
        public String UserAccount {
            get {
                return userAccount;
            }
            set {
                userAccount = value;
                RaisePropertyChanged("UserAccount");
            }
        }

        private String userRole;
        /// <summary>
        /// 用户角色
        /// </summary>
        public String UserRole {
            get {
                return userRole;
            }
            set {
                userRole = value;
                RaisePropertyChanged("UserRole");
            }
        }

        /// <summary>
        /// Copied from the cached user's buyqty in InitBaseInfo; UsedCount likewise comes from
        /// useqty.
        /// </summary>
        private int allCount;
        /// <summary>
        /// 已购总数
        /// </summary>
        public int AllCount {
            get {
                return allCount;
            }
            set {
                allCount = value;
                RaisePropertyChanged("AllCount");
            }
        }

        private int usedCount;
        /// <summary>
        /// 已用总数
        /// </summary>
        public int UsedCount {
            get {
                return usedCount;
            }
            set {
                usedCount = value;
                RaisePropertyChanged("UsedCount");
            }
        }

        /// <summary>
        /// Short date string of the cached vipendtime, or an empty string when that nullable value
        /// has none.
        /// </summary>
        private String expirseDate;
        /// <summary>
        /// 账户到期时间
        /// </summary>
        public String ExpirseDate {
            get {
                return expirseDate;
            }
            set {
                expirseDate = value;
                RaisePropertyChanged("ExpirseDate");
            }
        }

        public RelayCommand CorrelateNewAccountCommand { get; set; }//关联新账号
        public RelayCommand ModifyPasswordCommand { get; set; }//修改密码

        public RelayCommand CloseUserSettingWinCommand { get; set; }//关闭用户设置窗口
        public RelayCommand<String> SysSettingCommand { get; set; }//系统设置中开启、取消按钮
        public RelayCommand ChargeCommand { get; set; }
        public RelayCommand BuyPrinterCommand { get; set; }

        /// <summary>
        /// Set together with IsEnabledAutoLogin in SetAutoLogin: when IsWechatLogin is true this is
        /// true and auto-login is false, otherwise the reverse.
        /// </summary>
        private bool isEnabledWechatLogin;
        /// <summary>
        /// 微信登录按钮是否可用
        /// </summary>
        public bool IsEnabledWechatLogin {
            get {
                return isEnabledWechatLogin;
            }
            set {
                isEnabledWechatLogin = value;
                RaisePropertyChanged("IsEnabledWechatLogin");
            }
        }

        private bool isEnabledAutoLogin;
        /// <summary>
        /// 自动登录按钮是否可用
        /// </summary>
        public bool IsEnabledAutoLogin {
            get {
                return isEnabledAutoLogin;
            }
            set {
                isEnabledAutoLogin = value;
                RaisePropertyChanged("IsEnabledAutoLogin");
            }
        }

        private String telPhone;
        /// <summary>
        /// 绑定的手机号
        /// </summary>
        public String TelPhone {
            get {
                return telPhone;
            }
            set {
                telPhone = value;
                // The bind caption follows the number: null or empty shows "立即绑定", any other value
                // "换绑". TelPhoneBindTxt is raised before TelPhone itself.
                if (String.IsNullOrEmpty(telPhone)) {
                    TelPhoneBindTxt = "立即绑定";
                }
                else {
                    TelPhoneBindTxt = "换绑";
                }
                RaisePropertyChanged("TelPhone");
            }
        }

        private String weChatName;
        /// <summary>
        /// 微信Qq账户
        /// </summary>
        public String WeChatName {
            get {
                return weChatName;
            }
            set {
                weChatName = value;
                RaisePropertyChanged("WeChatName");
            }
        }

        private String shortWeChatName;
        /// <summary>
        /// 微信Qq账户
        /// </summary>
        public String ShortWeChatName {
            get {
                return shortWeChatName;
            }
            set {
                // Change notification fires only when the value differs, but WeChatBindTxt is
                // recomputed on every set. Unlike TelPhone, a whitespace-only name also counts as
                // unbound here.
                if (shortWeChatName != value) {
                    shortWeChatName = value;
                    RaisePropertyChanged("ShortWeChatName");
                }
                if (String.IsNullOrWhiteSpace(shortWeChatName)) {
                    WeChatBindTxt = "立即绑定";
                } else {
                    WeChatBindTxt = "换绑微信";
                }
            }
        }

        private String telPhoneBindTxt;
        /// <summary>
        /// 电话号码绑定状态显示
        /// </summary>
        public String TelPhoneBindTxt {
            get {
                return telPhoneBindTxt;
            }
            set {
                telPhoneBindTxt = value;
                RaisePropertyChanged("TelPhoneBindTxt");
            }
        }

        private String weChatBindTxt;
        /// <summary>
        /// 微信绑定状态显示
        /// </summary>
        public String WeChatBindTxt {
            get {
                return weChatBindTxt;
            }
            set {
                weChatBindTxt = value;
                RaisePropertyChanged("WeChatBindTxt");
            }
        }

        /// <summary>
        /// Created in InitBaseInfo and used by SystemInit for the host or extension recovery call.
        /// </summary>
        private LoginBiz loginBiz = null;
        /// <summary>
        /// Stays Collapsed until the VerifyVersion callback decides from the downloaded upgrade
        /// info.
        /// </summary>
        private Visibility versionVisi = Visibility.Collapsed;

        /// <summary>
        /// //系统初始化
        /// </summary>
        public RelayCommand<object> SystemInitCommand { get; set; }

        /// <summary>
        /// Upgrade info delivered by the VerifyVersion callback. It is null until that callback
        /// runs or when the callback passes null, and NewVersionCommand reports either case as an
        /// error.
        /// </summary>
        private SoftUpdateInfo soft = null;

        ///<summary>
        /// 是否查询
        ///</summary>
        public bool flg = false;
        /// <summary>
        /// 版本
        /// </summary>
        public Visibility VersionVisi {
            get { return versionVisi; }
            set { versionVisi = value; RaisePropertyChanged("VersionVisi"); }
        }

        public RelayCommand ChangeWeChatCommand { get; set; }//换绑微信

        /// <summary>
        /// 保存用户昵称的命令
        /// </summary>
        public RelayCommand<object> SaveNickNameCommand { get; set; }

        /// <summary>
        /// 编辑用户昵称的命令
        /// </summary>
        public RelayCommand<object> EditNickNameCommand { get; set; }

        /// <summary>
        /// 绑定手机号码的命令
        /// </summary>
        public RelayCommand<object> BinTelphoneCommand { get; set; }

        /// <summary>
        /// 新版本的命令
        /// </summary>
        public RelayCommand<Object> NewVersionCommand { get; set; }

        /// <summary>
        /// 构造基类
        /// </summary>
        /// <param name="win">主窗口</param>
        public BaseUserSettingViewModel(Window win) : base(win) {
            // Both calls are virtual and run inside the base constructor, so an override in a
            // subclass executes before that subclass's own constructor body. InitBaseInfo runs
            // before RegisterCommand.
            InitBaseInfo();
            RegisterCommand();
        }

        /// <summary>
        /// 初始化命令的方法
        /// </summary>
        protected virtual void RegisterCommand() {

            //系统初始化
            SystemInitCommand = new RelayCommand<object>((arg) => {
                // The command parameter may be a bool or text such as "True". Convert.ToBoolean
                // turns null into false, which takes the extension path, and throws
                // FormatException for other text.
                bool isHost = Convert.ToBoolean(arg);
                SystemInit(isHost);
            });

            //关闭窗口
            CloseUserSettingWinCommand = new RelayCommand(() => {
                CloseWindow();
            });

            //系统设置中的开启、取消
            SysSettingCommand = new RelayCommand<String>((arg) => {
                SysSetting(arg);
            });

            //换绑微信
            ChangeWeChatCommand = new RelayCommand(() => {
                ChangeWeChatWin change = new ChangeWeChatWin();
                change.ShowDialog();
            });

            ModifyPasswordCommand = new RelayCommand(() => {
                ChangePwdWin change = new ChangePwdWin();
                change.ShowDialog();
            });


            //保存用户昵称
            SaveNickNameCommand = new RelayCommand<Object>((p) => {
                // The parameter is expected to be the nickname TextBox. Blank text keeps the box
                // editable and gives it focus again; otherwise the box returns to its read-only
                // look (no border, font size 16), undoing EditNickNameCommand.
                TextBox txtBox = p as TextBox;
                if (String.IsNullOrWhiteSpace(txtBox.Text)) {
                    txtBox.Focus();
                } else {
                    txtBox.IsReadOnly = true;
                    txtBox.BorderThickness = new Thickness(0);
                    txtBox.FontSize = 16;
                }
                // Only a changed name, compared after trimming trailing spaces, reaches the
                // server. NickName is assigned before the blank check, so a blank entry updates
                // the bound property but returns without a server call or cache update.
                if (NickName != txtBox.Text.TrimEnd()) {
                    NickName = txtBox.Text.TrimEnd();
                    if (String.IsNullOrWhiteSpace(NickName)) {
                        return;
                    }
                    MainBiz mainBiz = new MainBiz();
                    // EditNickNameInfo runs on a pool thread, yet the result is read right away,
                    // so the calling thread waits for the reply. An exception thrown there
                    // surfaces from Result as an AggregateException.
                    var t = Task<ApiResult<bool>>.Factory.StartNew(() => {
                        return mainBiz.EditNickNameInfo(NickName);
                    });
                    var r = t.Result;
                    if (t.Result != null) {
                        if (r.Code != 200) {
                            TipWinHelper.ConfirmWin("提示", r.Msg, true);
                            return;
                        }
                        // On success, the short form, NickName and AppDataCache.UserInfo.nickname
                        // are brought in line. A non-200 code shows the server message and leaves
                        // the cache untouched.
                        if (NickName.Length > 5) {
                            ShortNickName = NickName.Substring(0, 5) + "...";
                        } else {
                            ShortNickName = NickName;
                        }
                        AppDataCache.UserInfo.nickname = NickName;

                    } else {
                        // A null result carries no message of its own, so a fixed error text is
                        // shown.
                        TipWinHelper.ConfirmWin("提示", "修改用户昵称出现异常。", true);
                    }
                }
            });

            //编辑用户昵称
            EditNickNameCommand = new RelayCommand<Object>((p) => {
                // Reverses SaveNickNameCommand's look: editable, one-pixel border, font size 14,
                // and ShortNickName replaced by the full NickName.
                TextBox txtBox = p as TextBox;
                txtBox.Focus();
                txtBox.IsReadOnly = false;
                txtBox.BorderThickness = new Thickness(1);
                ShortNickName = NickName;
                txtBox.FontSize = 14;
            });

            BinTelphoneCommand = new RelayCommand<Object>((p) => {
                TelPhoneVerifyWin twin = new TelPhoneVerifyWin();
                twin.ShowDialog();
                // After the modal dialog closes, the number is read again from AppDataCache, which
                // also refreshes TelPhoneBindTxt through the TelPhone setter.
                TelPhone = AppDataCache.UserInfo.telno;
            });
            //检查新版本
            NewVersionCommand = new RelayCommand<object>((p) => {
                // soft is filled asynchronously by VerifyVersion. A click before that callback, or
                // after it delivered null, reports the config error.
                if (soft == null) {
                    TipWinHelper.ConfirmWin("错误提示", "获取程序升级配置文件异常.", true);
                    return;
                }
                // Only a strictly newer AppVersion opens SetWindowVersion; an equal version counts
                // as latest.
                if (soft.AppVersion <= UpgradeTools.CurrentVersion) {
                    TipWinHelper.ConfirmWin("提示", "已是最新版本。", true);
                    return;
                }
                SetWindowVersion win = new SetWindowVersion(soft);
                win.ShowDialog();
            });

        }

        /// <summary>
        /// 设置系统初始化
        /// </summary>
        /// <param name="isHost">true 主机，false 分机</param>
        private void SystemInit(bool isHost) {
            // Asks for confirmation first. The recovery call, INI reset and restart run only in
            // the confirm callback, and any failure there is logged and shown rather than
            // propagated.
            TipWinHelper.CustomerWin("系统初始化", "使用系统初始化，您的所有数据记录将被全部清除，请确认是否进行系统初始化？",
            "确认", true, "取消", true, true,
            () => {
                try {
                    ApiResult<bool> apiResult = null;
                    // isHost selects the host or the extension recovery call on loginBiz.
                    if (isHost) {
                        apiResult = loginBiz.HostRecoveryInit();
                    } else {
                        apiResult = loginBiz.ExtendRecoveryInit();
                    }
                    // A non-200 code and a false Data both count as failure; throwing routes the
                    // server message to the catch below.
                    if (apiResult.Code != 200 || !apiResult.Data) {
                        throw new Exception(apiResult.Msg);
                    }
                    // Local INI settings are reset only after the server reported success, and
                    // before Util.Restart, whose callback disconnects the MQTT service when one
                    // exists.
                    new LoginHelper().InitINIFile();
                    Util.Restart(() => {
                        if (SSKHander._MqttService != null)
                            SSKHander._MqttService.Disconnect();
                    });
                    Logger.Error("系统初始化操作。");
                } catch (Exception ex) {
                    Logger.Error("系统初始化异常", ex);
                    // The exception message is shown to the user: the server's Msg for a rejected
                    // request, or the runtime error text otherwise.
                    TipWinHelper.ConfirmWin("系统初始化", ex.Message, true);
                }
            });


        }

        /// <summary>
        /// 初始化设置
        /// </summary>
        protected virtual void InitBaseInfo() {
            // SystemInit uses the instance created here.
            loginBiz = new LoginBiz();
            MIVOVEXVersion = "V" + AppDataCache.Version;
            if (AppDataCache.UserInfo != null) {
                UserEntity info = AppDataCache.UserInfo;
                NickName = info.nickname;
                AllCount = info.buyqty;
                UsedCount = info.useqty;
                TelPhone = info.telno;
                WeChatName = info.wechatname;
                // A missing vipendtime shows as an empty string rather than a default date.
                ExpirseDate = info.vipendtime.HasValue ? info.vipendtime.Value.ToShortDateString() : String.Empty;
                // userrole is compared by integer value: Host shows "(主机)", Extend shows "(分机)",
                // and any other role shows an empty string.
                switch ((int)info.userrole) {
                    case (int)MIVOVEX.Entity.Enum.UserRole.Host: {
                            UserRole = "(主机)";
                            break;
                        }
                    case (int)MIVOVEX.Entity.Enum.UserRole.Extend: {
                            UserRole = "(分机)";
                            break;
                        }
                    default: {
                            UserRole = String.Empty;
                            break;
                        }
                }

                // Same five-character shortening as in SaveNickNameCommand; for example,
                // "abcdefgh" becomes "abcde...".
                if (NickName.Length > 5) {
                    ShortNickName = NickName.Substring(0, 5) + "...";
                } else {
                    ShortNickName = NickName;
                }

                // WeChat names are cut at eight characters plus "...", so a ten-character name
                // keeps its first eight. A null name passes through unchanged, and the
                // ShortWeChatName setter then shows the unbound caption.
                if (WeChatName != null && WeChatName.Length > 8) {
                    ShortWeChatName = WeChatName.Substring(0, 8) + "...";
                } else {
                    ShortWeChatName = WeChatName;
                }

                // Auto-audit state comes from the cached user rather than from the INI.
                if (info.autoaudit) {
                    DKAuditVisi = Visibility.Visible;
                    QXAuditVisi = Visibility.Collapsed;
                } else {
                    DKAuditVisi = Visibility.Collapsed;
                    QXAuditVisi = Visibility.Visible;
                }

            }
            // The account name is taken only when account info is cached; otherwise UserAccount
            // keeps its previous value.
            if (AppDataCache.AccountInfo != null) {
                AccountEntity accountEntity = AppDataCache.AccountInfo;
                UserAccount = accountEntity.username;
            }

            //记住密码
            var remb = Convert.ToBoolean(INIHelper.ReadSysSetIni("RememberPwd", "false"));
            // SetAutoLogin, called at the end of this method, sets the remember-password pair
            // again in both of its branches, so its result is what stays on screen.
            if (remb) {
                QXRememberVisi = Visibility.Collapsed;
                DKRememberVisi = Visibility.Visible;
            } else {
                QXRememberVisi = Visibility.Visible;
                DKRememberVisi = Visibility.Collapsed;
            }
            //开机启动
            var startboot = Convert.ToBoolean(INIHelper.ReadSysSetIni("StartBoot", "true"));
            // StartBoot defaults to true when the key is absent. Util.SetStartup is called on each
            // load, so the startup setting is applied from the INI value every time.
            if (startboot) {
                Util.SetStartup(true);
                QXStartVisi = Visibility.Collapsed;
                DKStartVisi = Visibility.Visible;
            } else {
                Util.SetStartup(false);
                QXStartVisi = Visibility.Visible;
                DKStartVisi = Visibility.Collapsed;
            }
            //微信绑定
            var wx = Convert.ToBoolean(INIHelper.ReadSysSetIni("WxBind", "false"));
            // WxBind decides the display only when the last login was by WeChat. For other logins,
            // SetAutoLogin sets DKAuthVisi Collapsed and QXAuthVisi Visible whatever this value
            // is.
            if (wx) {
                DKAuthVisi = Visibility.Visible;
                QXAuthVisi = Visibility.Collapsed;
            } else {
                DKAuthVisi = Visibility.Collapsed;
                QXAuthVisi = Visibility.Visible;
            }
            //设置自动登录
            SetAutoLogin();

            //查询版本
            VerifyVersion();
        }

        /// <summary>
        /// Derives the login-related buttons from the INI. IsWechatLogin decides which login option
        /// is enabled; for account logins, AutoLogin (counted only together with RememberPwd) and
        /// RememberPwd decide which element of each QX/DK pair is shown.
        /// </summary>
        private void SetAutoLogin() {
            // Convert.ToBoolean accepts only "true" or "false" in any letter case, so other text
            // in these INI keys throws FormatException.
            var isauto = Convert.ToBoolean(INIHelper.ReadSysSetIni("AutoLogin", "false"));
            var remb = Convert.ToBoolean(INIHelper.ReadSysSetIni("RememberPwd", "false"));
            // Auto-login is shown on only with RememberPwd; SysSetting always writes the two keys
            // together, while the login view may save remember-password without auto-login.
            isauto = isauto && remb;
            var acctPwd = INIHelper.ReadSysSetIni("UserPwd", String.Empty);
            var acctName = INIHelper.ReadSysSetIni("UserName", String.Empty);
            var isWetChatLogin = Convert.ToBoolean(INIHelper.ReadSysSetIni("IsWechatLogin", "false"));
            // After a WeChat login, both auto-login and remember-password show their off state,
            // whatever the INI holds.
            if (isWetChatLogin) {
                IsEnabledAutoLogin = false;
                IsEnabledWechatLogin = true;
                DKAutoVisi = Visibility.Collapsed;
                QXAutoVisi = Visibility.Visible;
                QXRememberVisi = Visibility.Visible;
                DKRememberVisi = Visibility.Collapsed;
            } else {
                IsEnabledAutoLogin = true;
                IsEnabledWechatLogin = false;
                DKAuthVisi = Visibility.Collapsed;
                QXAuthVisi = Visibility.Visible;
                if (isauto) {
                    DKAutoVisi = Visibility.Visible;
                    QXAutoVisi = Visibility.Collapsed;
                } else {
                    DKAutoVisi = Visibility.Collapsed;
                    QXAutoVisi = Visibility.Visible;
                }
                if (remb) {
                    QXRememberVisi = Visibility.Collapsed;
                    DKRememberVisi = Visibility.Visible;
                } else {
                    QXRememberVisi = Visibility.Visible;
                    DKRememberVisi = Visibility.Collapsed;
                }
            }
        }


        /// <summary>
        /// 各种设置
        /// </summary>
        protected virtual void SysSetting(String arg) {
            // Maps each button argument to a display change and where it is saved. Start-up writes
            // StartBoot and calls Util.SetStartup; auto-login and remember-password write both
            // RememberPwd and AutoLogin; audit goes to the server; dkAuth writes WxBind.
            switch (arg) {

                case "qxStart":
                    QXStartVisi = Visibility.Collapsed;
                    DKStartVisi = Visibility.Visible;
                    INIHelper.WriteSysSetIni("StartBoot", "true");
                    Util.SetStartup(true);
                    break;

                case "dkStart":
                    QXStartVisi = Visibility.Visible;
                    DKStartVisi = Visibility.Collapsed;
                    INIHelper.WriteSysSetIni("StartBoot", "false");
                    Util.SetStartup(false);
                    break;

                // Turning auto-login on also turns remember-password on, matching SetAutoLogin,
                // which counts AutoLogin only together with RememberPwd.
                case "qxAuto":
                    QXAutoVisi = Visibility.Collapsed;
                    DKAutoVisi = Visibility.Visible;
                    QXRememberVisi = Visibility.Collapsed;
                    DKRememberVisi = Visibility.Visible;
                    INIHelper.WriteSysSetIni("RememberPwd", "true");
                    INIHelper.WriteSysSetIni("AutoLogin", "true");
                    break;

                // Turning off auto-login also turns off remember-password, in the display as in
                // the INI.
                case "dkAuto":
                    QXAutoVisi = Visibility.Visible;
                    DKAutoVisi = Visibility.Collapsed;
                    QXRememberVisi = Visibility.Visible;
                    DKRememberVisi = Visibility.Collapsed;
                    INIHelper.WriteSysSetIni("RememberPwd", "false");
                    INIHelper.WriteSysSetIni("AutoLogin", "false");
                    break;

                // Writes AutoLogin true as well, but only the remember pair changes on screen
                // here. SetAutoLogin shows auto-login on when the settings are next loaded for an
                // account login.
                case "qxRemember":
                    QXRememberVisi = Visibility.Collapsed;
                    DKRememberVisi = Visibility.Visible;
                    INIHelper.WriteSysSetIni("RememberPwd", "true");
                    INIHelper.WriteSysSetIni("AutoLogin", "true");
                    break;

                // Same effect as dkAuto: both keys are written false and both pairs show their off
                // state.
                case "dkRemember":
                    QXAutoVisi = Visibility.Visible;
                    DKAutoVisi = Visibility.Collapsed;
                    QXRememberVisi = Visibility.Visible;
                    DKRememberVisi = Visibility.Collapsed;
                    INIHelper.WriteSysSetIni("RememberPwd", "false");
                    INIHelper.WriteSysSetIni("AutoLogin", "false");
                    break;

                case "qxAudit":
                    QXAuditVisi = Visibility.Collapsed;
                    DKAuditVisi = Visibility.Visible;
                    // The visibilities above are flipped before the server is called; SetAudit
                    // flips them back when the change fails.
                    SetAudit(true);
                    break;

                case "dkAudit":
                    QXAuditVisi = Visibility.Visible;
                    DKAuditVisi = Visibility.Collapsed;
                    SetAudit(false);
                    break;

                case "dkAuth":
                    DKAuthVisi = Visibility.Collapsed;
                    QXAuthVisi = Visibility.Visible;
                    INIHelper.WriteSysSetIni("WxBind", "false");
                    break;

                case "qxAuth":
                    break;
                // Any argument not listed, including null, throws, and the exception leaves
                // through the command handler.
                default:
                    throw new Exception("设置出错。");
            }
        }

        /// <summary>
        /// Waits on ChangeAutoAudit and, on a 200 code, replaces AppDataCache.AccountInfo and
        /// UserInfo with clones of the returned entities. The cached autoaudit then matches what
        /// InitBaseInfo reads next time.
        /// </summary>
        private void SetAudit(bool isAudit) {
            MainBiz mainBiz = new MainBiz();
            try {
                var t = Task<Object>.Factory.StartNew(() => {
                    return mainBiz.ChangeAutoAudit(isAudit);
                });
                // Reading t.Result also rethrows any exception from ChangeAutoAudit, wrapped in an
                // AggregateException, which the catch below handles.
                var apiResult = t.Result as ApiResult<MIVOVEX.Entity.ResponseParam.LoginRespParam>;
                if (apiResult.Code != 200) {
                    Logger.Error("设置自动审核异常：" + apiResult.Msg);
                    TipWinHelper.ConfirmWin("错误", apiResult.Msg, true);
                    // When isAudit is true, this restores QX Visible and DK Collapsed, the off
                    // display shown before the click; when false, it restores the on display.
                    QXAuditVisi = isAudit ? Visibility.Visible : Visibility.Collapsed;
                    DKAuditVisi = isAudit ? Visibility.Collapsed : Visibility.Visible;
                    return;
                }
                AppDataCache.AccountInfo = CloneEntity.Clone(apiResult.Data.AccountInfo);
                AppDataCache.UserInfo = CloneEntity.Clone(apiResult.Data.UserInfo);



            } catch (Exception ex) {
                Logger.Error("设置自动审核异常。", ex);
                TipWinHelper.ConfirmWin("错误", ex.Message, true);
                QXAuditVisi = isAudit ? Visibility.Visible : Visibility.Collapsed;
                DKAuditVisi = isAudit ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Fetches upgrade info on a background task and stores it in soft for NewVersionCommand;
        /// VersionVisi is set inside the same callback.
        /// </summary>
        private void VerifyVersion() {
            Task.Factory.StartNew(() => {
                UpgradeTools.GetXmlInfo(s => {
                    soft = s;
                    // VersionVisi becomes Visible only when info arrived and its AppVersion is not
                    // above CurrentVersion, meaning no upgrade is available. A null result or a
                    // newer version collapses it.
                    if (soft != null && soft.AppVersion <= UpgradeTools.CurrentVersion) {
                        VersionVisi = Visibility.Visible;
                    } else {
                        VersionVisi = Visibility.Collapsed;
                    }
                });
            });
        }

    }
}
