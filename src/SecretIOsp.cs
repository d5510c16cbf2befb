/*
 * Saves a vault (a SecretM: an access password plus apps, each with account entries) to a file as
 * a stream of chars, and parses it back. Each char is shifted by a position-dependent offset,
 * subtracted from GetNum or added to GetNumZh. Sentinel chars, shifted the same way, mark where
 * each field ends. WriteSecret writes the password, then for each app a name header and its
 * records, then one end mark. ReadSecret undoes the shifts into a flat sentinel-delimited string,
 * splits it into SecretKV and SecretAP objects and merges apps with the same name. SetFilePath
 * must be called before either method.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PassWordManager
{
    class SecretIOsp
    {
        /// <summary>
        /// Each marker is written through the same shift as the slot it occupies, so after decoding
        /// it equals the raw constant; a field that itself contains one of these chars is cut at
        /// that point when read back.
        /// </summary>
        private const char NumEnd = 'ʛ';            //单项数据结束符
        private const char KEYVALEnd = 'ﴡ';         //全部数据结束符
        private const char KEYCharStart = 'ʡ';      //App名称开始符
        private const char KEYCharEnd = '䷿';       //App名称结束符
        private const char DataCharStart = 'ʟ';     //账号结束、描述开始符
        private const char DataCharEnd = '龦';      //描述结束符

        /// <summary>
        /// Shared by ReadSecret and WriteSecret; each call opens the file afresh from this path.
        /// </summary>
        private string FilePath = "";//数据内容存放的路径

        /// <summary>
        /// 设置文件位置
        /// </summary>
        /// <param name="path">新设置的路径</param>
        public void SetFilePath(string path)
        {
            FilePath = path;
        }
        /// <summary>
        /// 获取数据文件位置
        /// </summary>
        /// <returns>当前设置的路径字符串</returns>
        public string GetFilePath()
        {
            return FilePath;
        }
        /// <summary>
        /// 读取指定位置的二进制数据并以SecretM类的形式返回
        /// *所有内容均经SecretIOsp类的自有方法编码存储
        /// *读取前需指定文件位置否则不能正常读取
        /// </summary>
        /// <returns>指定路径下的数据</returns>
        public SecretM ReadSecret()//读取本地secret数据文件
        {
            BinaryReader br;
            try
            {
                // OpenOrCreate creates a missing file empty, so the first ReadChar below fails and
                // an empty SecretM is returned; only IOException becomes null here.
                br = new BinaryReader(new FileStream(FilePath, FileMode.OpenOrCreate));
            }
            catch (IOException)
            {
                return null;
            }
            SecretM SC = new SecretM();
            // i is the position index fed to GetNum and must equal the index the writer used for
            // the same char: password chars use 0, 1, 2 and so on, and the NumEnd terminator uses
            // the password length.
            int i = -1;
            char num;
            try
            {
                // A file with no first char gives a SecretM whose PWD and KV are both still null,
                // rather than null itself.
                num=(char)(GetNum(++i) - br.ReadChar());
            }
            catch (Exception)
            {
                br.Close();
                br.Dispose();
                return SC;
            }
            string strTemp = "";
            // Example: GetNum(0) is 732 (sin 0 = 0 falls in the [0, 0.5) branch), so a password
            // starting with 'A' (65) is stored as 667 and decoded as 732 - 667 = 65; the (char)
            // casts wrap modulo 65536 on both sides, so the round trip holds even when the
            // difference is negative.
            while (!NumEnd.Equals(num))
            {
                strTemp += num.ToString();
                try
                {
                    num = (char)(GetNum(++i)-br.ReadChar());
                }
                catch (Exception)
                {
                    br.Close();
                    br.Dispose();
                    // A stream that ends inside the password returns null, not a partial vault.
                    return null;
                }
            }
            SC.PWD = strTemp;
            // The entry data is decoded into one flat string, e.g. an app with one record becomes
            // ʡ name ʡ ʛ account ʟ tip ʟ password ʛ; KEYCharEnd and DataCharEnd are replaced by
            // the matching start marker, and KEYVALEnd is not kept. The loop is entered because
            // num still holds NumEnd.
            i = -1;
            strTemp = "";
            bool IsBroken = false;
            while (!KEYVALEnd.Equals(num))
            {
                try
                {
                    // Outer reads use GetNum, which covers the app header marker, account and
                    // password chars and their terminators; a stream that ends here stops parsing
                    // but keeps what was decoded.
                    num = (char)(GetNum(++i)-br.ReadChar());
                }
                catch (Exception)
                {
                    break;
                }

                // KEYCharStart sat at index 0 and the name chars at indexes 1..n with GetNumZh, so
                // i is not reset; the writer's NumEnd sits at n+2, which the next outer read
                // reaches because i is then n+1.
                if (KEYCharStart.Equals(num))
                {
                    while (!KEYCharEnd.Equals(num))
                    {
                        strTemp += num.ToString();
                        try
                        {
                            num = (char)(br.ReadChar() - GetNumZh(++i));
                        }
                        catch (Exception)
                        {
                            IsBroken = true;
                            break;
                        }
                    }
                    if (IsBroken)
                    {
                        break;
                    }
                    // Turning KEYCharEnd into KEYCharStart brackets the name with one char, so the
                    // later Split on KEYCharStart yields the name as its own piece.
                    num = KEYCharStart;
                }          
                else if (DataCharStart.Equals(num))
                {
                    // The writer restarted the index at 0 for the tip and put DataCharEnd at the
                    // tip length; the reset after the tip lets the following password start again
                    // at GetNum(0).
                    i = -1;
                    while (!DataCharEnd.Equals(num))
                    {
                        strTemp += num.ToString();
                        try
                        {
                            num = (char)(br.ReadChar() - GetNumZh(++i));
                        }
                        catch (Exception)
                        {
                            IsBroken = true;
                            break;
                        }
                    }
                    if (IsBroken)
                    {
                        break;
                    }
                    // As with the name, DataCharEnd becomes DataCharStart, so account, tip and
                    // password are later split on a single char.
                    num = DataCharStart;
                    i = -1;
                }
                else if (NumEnd.Equals(num))
                {
                    // NumEnd closes an app header or a password, and the next account, app header
                    // or end mark was written starting at index 0.
                    i = -1;
                }
                if (!KEYVALEnd.Equals(num))//防止将最末尾的结束字符加入内容
                {
                    strTemp += num.ToString();
                }
            }
            br.Close();
            br.Dispose();
            // Example: ʡmailʡʛbobʟworkʟpw1ʛ splits into "", "mail" and "ʛbobʟworkʟpw1ʛ"; after
            // empty pieces are skipped, the pieces alternate app name then that app's records.
            string[] Lst = strTemp.Split(KEYCharStart);
            string[] Lst1, Lst2;
            bool IsKey = true;
            bool IsNew = true;
            // App_Num equals SC.KV.Count: a new app raises both by one, and for a repeated name
            // the temporary entry is added and removed while App_Num is decremented and
            // incremented, so SC.KV[App_Num] is always the entry just added.
            int App_Num = 0;
            SecretKV Same = null;//与当前App同名的已读App
            SC.KV = new List<SecretKV>();
            int length, k;
            foreach (string i2 in Lst)
            {
                if (NumEnd.Equals(i2) || i2 == "")
                {
                    continue;
                }
                if (IsKey)
                {
                    // A linear scan with exact string comparison finds an earlier app of the same
                    // name.
                    foreach (SecretKV sk in SC.KV)
                    {
                        if (sk.KEY == i2)
                        {
                            IsNew = false;
                            Same = sk;
                            break;
                        }
                    }
                    if (IsNew)
                    {
                        SC.KV.Add(new SecretKV());
                        SC.KV[App_Num].KEY = i2;
                    }
                    IsKey = false;
                }
                else
                {
                    if (!IsNew)
                    {
                        SC.KV.Add(new SecretKV());//同名App的账号先读入新的数据包，再逐个并入已读的同名App
                    }
                    // Trimming the outer NumEnd and splitting on it gives one string per record;
                    // each record splits on DataCharStart into account, tip and password, in the
                    // order they were written.
                    Lst1 = i2.Trim(NumEnd).Split(NumEnd);
                    length=Lst1.Length;
                    SC.KV[App_Num].VAL = new List<SecretAP>();
                    for (k = 0; k < length; k++)
                    {
                        Lst2 = Lst1[k].Split(DataCharStart);
                        SC.KV[App_Num].VAL.Add(new SecretAP());
                        SC.KV[App_Num].VAL[k].Account = Lst2[0];
                        SC.KV[App_Num].VAL[k].Tip = Lst2[1];
                        SC.KV[App_Num].VAL[k].PassWord = Lst2[2];
                    }
                    if (!IsNew)
                    {
                        // For a repeated app, records go through the earlier entry's AddAP, so one
                        // with the same account and tip only overwrites the password; the
                        // temporary entry is then dropped.
                        SC.KV[App_Num].VAL.ForEach(Same.AddAP);
                        SC.KV.RemoveAt(App_Num--);
                    }
                    App_Num++;
                    IsKey = true;
                    IsNew = true;
                }

            }
            return SC;
        }
        /// <summary>
        /// 写入新的二进制数据到指定位置
        /// *！！！其会先清空原文本，因此写入前需先取出原文本！！！
        /// *所有内容均经SecretIOsp类的自有方法编码存储
        /// *写入前需指定文件位置否则不能正常写入
        /// </summary>
        /// <param name="content">要进行写入的新数据</param>
        /// <returns>成功写入则返回true</returns>
        public bool WriteSecret(SecretM content)
        {
            // This check runs before FileMode.Create truncates the file, so a vault without a
            // password leaves the existing file untouched.
            if (content == null || content.PWD == null || content.PWD == "")
            {
                return false;
            }
            BinaryWriter bw;
            try
            {
                // From here on, every failed write closes the writer and returns false, leaving
                // the file with only what was written so far.
                bw = new BinaryWriter(new FileStream(FilePath, FileMode.Create));
            }
            catch (IOException)
            {
                return false;
            }
            int length = content.PWD.Length;
            int i;
            char[] nums = new char[length + 1];
            for (i = 0; i < length; ++i)
            {
                // Password chars are shifted as GetNum(i) - c, with the terminator at index
                // length, matching the first read loop.
                nums[i] = (char)(GetNum(i) - content.PWD[i]);
            }
            nums[length] = (char)(GetNum(length) - NumEnd);
            bw.Seek(0, SeekOrigin.Begin);
            try
            {
                bw.Write(nums);
            }
            catch (Exception)
            {
                bw.Close();
                bw.Dispose();
                return false;
            }
            //写入key-value的数据包
            if (content.KV != null)
            {
                foreach (SecretKV i2 in content.KV)
                {
                    // Apps with no records are skipped, so a read-back never sees a name piece
                    // without records.
                    if (i2.VAL.Count > 0)
                    {
                        length = i2.KEY.Length;
                        nums = new char[length + 3];
                        // Header layout for a name of length n: start marker at index 0 via
                        // GetNum, name chars at 1..n and the end marker at n+1 added to GetNumZh,
                        // NumEnd at n+2 via GetNum; a two-char name such as "ab" gives a 5-char
                        // array.
                        nums[0] = (char)(GetNum(0) - KEYCharStart);
                        for (i = 1; i < length + 1; ++i)
                        {
                            nums[i] = (char)(GetNumZh(i) + i2.KEY[i - 1]);
                        }
                        nums[length + 1] = (char)(GetNumZh(length + 1) + KEYCharEnd);
                        nums[length + 2] = (char)(GetNum(length + 2) - NumEnd);
                        try
                        {
                            bw.Write(nums);
                        }
                        catch (Exception)
                        {
                            bw.Close();
                            bw.Dispose();
                            return false;
                        }
                        // Each record is account (GetNum, ending in DataCharStart), tip (GetNumZh,
                        // ending in DataCharEnd) and password (GetNum, ending in NumEnd), with the
                        // index restarting at 0 for each field.
                        foreach (SecretAP j in i2.VAL)
                        {
                            length = j.Account.Length;
                            nums = new char[length + 1];
                            for (i = 0; i < length; ++i)
                            {
                                nums[i] = (char)(GetNum(i) - j.Account[i]);
                            }
                            nums[length] = (char)(GetNum(length) - DataCharStart);
                            try
                            {
                                bw.Write(nums);
                            }
                            catch (Exception)
                            {
                                bw.Close();
                                bw.Dispose();
                                return false;
                            }
                            length = j.Tip.Length;
                            nums = new char[length + 1];
                            for (i = 0; i < length; ++i)
                            {
                                nums[i] = (char)(GetNumZh(i) + j.Tip[i]);
                            }
                            nums[length] = (char)(GetNumZh(length) + DataCharEnd);
                            try
                            {
                                bw.Write(nums);
                            }
                            catch (Exception)
                            {
                                bw.Close();
                                bw.Dispose();
                                return false;
                            }
                            length = j.PassWord.Length;
                            nums = new char[length + 1];
                            for (i = 0; i < length; ++i)
                            {
                                nums[i] = (char)(GetNum(i) - j.PassWord[i]);
                            }
                            nums[length] = (char)(GetNum(length) - NumEnd);
                            try
                            {
                                bw.Write(nums);
                            }
                            catch (Exception)
                            {
                                bw.Close();
                                bw.Dispose();
                                return false;
                            }
                        }
                    }
                }
            }
            try
            {
                // Index 0 is used because this mark always follows a NumEnd, after which the
                // reader has reset i to -1.
                bw.Write((char)(GetNum(0) - KEYVALEnd));//按读取时的解码方式写入结束符
            }
            catch (Exception)
            {
                bw.Close();
                bw.Dispose();
                return false;
            }
            bw.Flush();
            bw.Close();
            bw.Dispose();
            return true;
        }
        #region 两个加解密的算法
        /// <summary>
        /// Picks one of four quadratics by the sign band of sin(n*n+n); the result depends only on
        /// n, which lets ReadSecret repeat it. Example: n=0 gives 732, n=1 gives sin 2 ≈ 0.91, so
        /// 13 + 293 + 675 = 981.
        /// </summary>
        private static int GetNum(int num)
        {
            int res;
            double check = Math.Sin(num * num + num);
            if (check < -0.5)
            {
                res = num * num * 3 + num * 73 + 1024;
            }
            else if (check < 0.0)
            {
                res = num * num * 5 + num * 34 + 728;
            }
            else if (check < 0.5)
            {
                res = num * num * 7 + num * 387 + 732;
            }
            else
            {
                res = num * num * 13 + num * 293 + 675;
            }
            return res;
        }

        /// <summary>
        /// Same scheme with cos(7n*n+11n), used for app names and tips and added rather than
        /// subtracted; n=0 gives cos 0 = 1, so 997.
        /// </summary>
        private static int GetNumZh(int num)
        {
            int res;
            double check = Math.Cos(num * num * 7 + num * 11);
            if (check < -0.5)
            {
                res = num * num + num * 31 + 229;
            }
            else if (check < 0.0)
            {
                res = num * num * 4 + num * 23 + 493;
            }
            else if (check < 0.5)
            {
                res = num * num * 2 + num * 57 + 393;
            }
            else
            {
                res = num * num * 5 + num * 49 + 997;
            }
            return res;
        }
        #endregion
    }
}
