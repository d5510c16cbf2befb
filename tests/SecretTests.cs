/*
 * xUnit tests for writing and reading vault files and for AddKV merging. Small helpers build
 * accounts, apps and vaults. Lines flattens an app's accounts into account|tip|password strings so
 * a whole app can be compared in one assertion. The file tests use a fresh temp path and delete it
 * at the end.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace PassWordManager.Tests
{
    public class SecretTests
    {
        /// <summary>
        /// 生成一个新的临时数据文件路径
        /// </summary>
        private static string NewPath()
        {
            // GetRandomFileName only makes a name and creates no file, so the path starts out
            // missing.
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        }

        /// <summary>
        /// 生成一个账号密码数据包
        /// </summary>
        private static SecretAP AP(string account, string tip, string passWord)
        {
            SecretAP ap = new SecretAP();
            ap.Account = account;
            ap.Tip = tip;
            ap.PassWord = passWord;
            return ap;
        }

        /// <summary>
        /// 生成一个App及其账号密码数据包
        /// </summary>
        private static SecretKV KV(string key, params SecretAP[] aps)
        {
            SecretKV kv = new SecretKV();
            kv.KEY = key;
            kv.VAL = new List<SecretAP>(aps);
            return kv;
        }

        /// <summary>
        /// 生成一个保险箱
        /// </summary>
        private static SecretM Vault(string pwd, params SecretKV[] kvs)
        {
            SecretM sm = new SecretM();
            sm.PWD = pwd;
            sm.KV = new List<SecretKV>(kvs);
            return sm;
        }

        /// <summary>
        /// 将一个App中的所有账号以“账号|描述|密码”的形式列出
        /// </summary>
        private static List<string> Lines(SecretKV kv)
        {
            // For example, AP("w", "", "pw") becomes "w||pw", so an empty tip shows as two
            // adjacent bars.
            return kv.VAL.ConvertAll(ap => ap.Account + "|" + ap.Tip + "|" + ap.PassWord);
        }

        [Fact]
        public void 保存的保险箱能原样读回且不含明文口令()
        {
            string path = NewPath();
            SecretIOsp io = new SecretIOsp();
            io.SetFilePath(path);
            Assert.True(io.WriteSecret(Vault("abc123",
                KV("QQ", AP("u1", "main", "secret-p1"), AP("u2", "小号", "secret-p2")),
                KV("微信", AP("w", "", "secret-pw")),
                KV("邮箱：工作", AP("张三", "备用，勿删", "密码-3")))));

            // A second SecretIOsp makes the check go through the file, not through anything the
            // writer instance still holds.
            SecretIOsp reader = new SecretIOsp();
            reader.SetFilePath(path);
            SecretM sm = reader.ReadSecret();
            Assert.Equal("abc123", sm.PWD);
            Assert.Equal(new[] { "QQ", "微信", "邮箱：工作" }, sm.KV.ConvertAll(kv => kv.KEY));
            Assert.Equal(new[] { "u1|main|secret-p1", "u2|小号|secret-p2" }, Lines(sm.KV[0]));
            Assert.Equal(new[] { "w||secret-pw" }, Lines(sm.KV[1]));
            //中文的账号、密码与含全角标点的App名称、描述也原样读回
            Assert.Equal(new[] { "张三|备用，勿删|密码-3" }, Lines(sm.KV[2]));

            // The raw text must not contain the vault password, and "secret-p" must not occur,
            // which covers all three account passwords starting with that prefix.
            string raw = File.ReadAllText(path);
            Assert.DoesNotContain("abc123", raw);
            Assert.DoesNotContain("secret-p", raw);
            File.Delete(path);
        }

        [Fact]
        public void 读写自身的分支_新文件_空口令_短数据覆盖长数据_同名App合并()
        {
            string path = NewPath();
            SecretIOsp io = new SecretIOsp();
            io.SetFilePath(path);
            //新的空文件读出为没有口令的保险箱
            Assert.Null(io.ReadSecret().PWD);
            //空口令不予写入
            Assert.False(io.WriteSecret(Vault("")));
            //较短的保险箱写在较长的之上，只读回较短的
            Assert.True(io.WriteSecret(Vault("a-long-password", KV("QQ", AP("u1", "main", "p1")))));
            // The long vault's file length is kept so the later assertion can show that the
            // shorter write truncated the file instead of leaving old bytes behind.
            long longLength = new FileInfo(path).Length;
            Assert.True(io.WriteSecret(Vault("pw")));
            SecretM sm = io.ReadSecret();
            Assert.Equal("pw", sm.PWD);
            Assert.Empty(sm.KV);
            //写入时先清空原文本，不留下旧数据
            Assert.True(new FileInfo(path).Length < longLength);
            //文件中同名的App读回时其账号并入同一个App，不覆盖其他App
            Assert.True(io.WriteSecret(Vault("pw", KV("QQ", AP("u1", "main", "p1")), KV("微信", AP("w", "", "pw")), KV("QQ", AP("u2", "", "p2")))));
            sm = io.ReadSecret();
            Assert.Equal(new[] { "QQ", "微信" }, sm.KV.ConvertAll(kv => kv.KEY));
            Assert.Equal(new[] { "u1|main|p1", "u2||p2" }, Lines(sm.KV[0]));
            Assert.Equal(new[] { "w||pw" }, Lines(sm.KV[1]));
            File.Delete(path);
        }

        [Fact]
        public void AddKV合并已有App_相同账号和描述更新密码_其他描述新增账号()
        {
            SecretM sm = Vault("abc123", KV("QQ", AP("u1", "main", "old")));
            // Same account and same tip, so only the password of the existing account changes from
            // old to new.
            sm.AddKV(KV("QQ", AP("u1", "main", "new")));
            // A different tip counts as a separate account, so a second entry is added under QQ.
            sm.AddKV(KV("QQ", AP("u1", "小号", "p2")));
            sm.AddKV(KV("微信", AP("w", "", "pw")));

            // Two apps remain because the two QQ additions merged and only 微信 is new.
            Assert.Equal(2, sm.KV.Count);
            Assert.Equal(new[] { "u1|main|new", "u1|小号|p2" }, Lines(sm.KV[0]));
        }
    }
}
