/*
 * Holds a whole vault: the access password and the list of apps. AddKV folds an incoming app into
 * an existing one of the same name, passing each entry through SecretKV.AddAP, and appends the app
 * only when the name is new.
 */
using System.Collections.Generic;

namespace PassWordManager
{
    class SecretM//保存有关整个保险箱的所有数据项
    {
        private string pwd;                         //访问文件口令
        private List<SecretKV> kv;                  //所有App和其AP的键对值链表
        /// <summary>
        /// 获取与设置访问文件口令
        /// </summary>
        public string PWD
        {
            get { return pwd; }
            set { pwd = value; }
        }
        /// <summary>
        /// 获取与设置App和其AP的键对值链表
        /// </summary>
        public List<SecretKV> KV
        {
            get { return kv; }
            set { kv = value; }
        }
        /// <summary>
        /// 添加一个App所有的账号密码数据包并确保App不重复
        /// </summary>
        /// <param name="KeyVal"></param>要添加的App和其AP链表的键对值结构数据包
        public void AddKV(SecretKV KeyVal)
        {
            if (KeyVal != null)
            {
                bool IsNew = true;
                // KV must be assigned before AddKV; names are compared exactly, so names that
                // differ only in case stay separate entries.
                foreach (SecretKV i in kv)
                {
                    if (KeyVal.KEY == i.KEY)
                    {
                        foreach (SecretAP j in KeyVal.VAL)
                        {
                            i.AddAP(j);
                        }
                        IsNew = false;     
                        break;
                    }
                }
                if (IsNew)
                {
                    kv.Add(KeyVal);
                }
            }
        }
    }
}
