/*
 * Holds one account entry of an app: the account name, its password and a descriptive tip, each
 * starting as an empty string. SecretKV.AddAP treats account plus tip as what identifies an entry,
 * and the password as the value it replaces.
 */
namespace PassWordManager
{
    class SecretAP//单一App中的单一账号和密码单元
    {
        private string account = "";                //当前App中的账号
        private string passWord = "";               //与该账号对应的密码
        private string tip = "";                    //与该账号对应的描述
        /// <summary>
        /// 获取或设置当前App中的账号
        /// </summary>
        public string Account
        {
            get { return account; }
            set { account = value; }
        }
        /// <summary>
        /// 获取或设置与该账号对应的密码
        /// </summary>
        public string PassWord
        {
            get { return passWord; }
            set { passWord = value; }
        }
        /// <summary>
        /// 获取或设置与该账号对应的描述
        /// </summary>
        public string Tip
        {
            get
            {
                return tip;
            }
            set
            {
                tip = value;
            }
        }
    }
}
