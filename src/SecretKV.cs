/*
 * Groups all account entries under one app name. AddAP merges rather than duplicates: an entry
 * whose account and tip both match an existing one only overwrites that entry's password, and the
 * incoming object itself is not stored.
 */
using System.Collections.Generic;

namespace PassWordManager
{
    class SecretKV//单一App中的所有账号密码数据包
    {
        private string key="";                      //单一App的名称，为原文
        private List<SecretAP> val;                 //单一App中的所有账号密码数据包
        /// <summary>
        /// 获取或设置App名称
        /// </summary>
        public string KEY
        {
            get { return key; }
            set { key = value; }
        }
        /// <summary>
        /// 获取或设置App中的所有账号密码数据包
        /// </summary>
        public List<SecretAP> VAL
        {
            get { return val; }
            set { val = value; }
        }
        /// <summary>
        /// 在App中添加新的账号密码数据包并确保App内账号密码不重复
        /// </summary>
        /// <param name="AP">新的账号密码对象</param>
        public void AddAP(SecretAP AP)
        {
            // VAL must be assigned before this is called; a null AP is ignored.
            if (AP != null)
            {
                bool IsNew = true;
                foreach (SecretAP i in val)
                {
                    if (i.Account == AP.Account && i.Tip == AP.Tip)
                    {
                        i.PassWord = AP.PassWord;
                        IsNew = false;
                        break;
                    }
                }
                if (IsNew)
                {
                    val.Add(AP);
                }
            }
        }
    }
}
