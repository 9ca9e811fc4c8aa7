/*
 * Tests the jobs the client runs at start-up. DossierMakerTests cover StartupDossierMaker: its
 * permission check, launching the maker program registered in HKCR, and its DES Encrypt, which the
 * local Decrypt reverses. AssemblyReferenceCheckTests compile small assemblies into the bin
 * folder, one pair that references each other and one that needs a deleted assembly. They then run
 * the reference checks in a separate AppDomain that can be unloaded, after which the files are
 * deleted. StartUpChecksTests start a fresh copy without config.client, so the run stops after
 * moving the cache folders and reading the configuration.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using RenleRix.IceClientCore;
using Xunit;

namespace SmartClient.Tests
{
    public class DossierMakerTests : IDisposable
    {
        /// <summary>
        /// The parameter holds a case number and a unit separated by ';'. Without the part after
        /// ';' the permission check fails.
        /// </summary>
        private static readonly ArgsModel Case = new ArgsModel { Parameter = "示例检刑诉受[2026]1号;100100" };

        /// <summary>
        /// xUnit disposes each test's instance, so the registry key made by one test never reaches
        /// the next. Passing false means an absent key causes no error.
        /// </summary>
        public void Dispose()
        {
            Registry.ClassesRoot.DeleteSubKeyTree("RecEFileMaker", false);
        }

        private static ClientCommunicationService CommunicationWithout(string proxy)
        {
            // This writes a copy of config.client without the lines that start with proxy, so the
            // service for that proxy cannot be created.
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, File.ReadAllLines(Path.Combine(App.Bin, "config", "config.client")).Where(l => !l.StartsWith(proxy)));
            return new ClientCommunicationService(file, IceContextMode.Client, new Ice.InitializationData { properties = Ice.Util.createProperties() });
        }

        [Fact]
        public void CheckPermisson_needs_the_services_and_a_case_with_its_unit()
        {
            string ermsg;
            // A null communication service fails first, then a missing rights proxy, then a
            // parameter without its unit; only the full case passes.
            Assert.False(new StartupDossierMaker(null).CheckPermisson(Case, out ermsg));
            Assert.Equal("服务连接创建失败", ermsg);
            Assert.False(new StartupDossierMaker(CommunicationWithout("RightManageService.Proxy")).CheckPermisson(Case, out ermsg));
            Assert.Equal("权限服务创建失败", ermsg);
            Assert.False(new StartupDossierMaker(LoginTests.Communication()).CheckPermisson(new ArgsModel { Parameter = "示例检刑诉受[2026]1号" }, out ermsg));
            Assert.Equal("必须传入案件部门受案号和承办单位", ermsg);
            Assert.True(new StartupDossierMaker(LoginTests.Communication()).CheckPermisson(Case, out ermsg));
        }

        [Fact]
        public void StartDossierMaker_starts_the_registered_program_with_the_encrypted_address_and_case()
        {
            string dir = Path.Combine(Path.GetTempPath(), "maker-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string maker = Path.Combine(dir, "RecEFileMaker.exe");
            File.WriteAllBytes(maker, Properties.Resources.AppUpdater); // the stand-in that records its arguments
            string ermsg;

            // Without the DosService proxy, the call reports the failure through ermsg.
            new StartupDossierMaker(CommunicationWithout("DosService.Proxy")).StartDossierMaker(Case, "0001", out ermsg);
            Assert.Equal("卷宗服务连接失败", ermsg);

            // No RecEFileMaker key exists yet, so the user is asked to install the maker. Ui
            // records that box.
            using (var ui = new Ui())
            {
                new StartupDossierMaker(LoginTests.Communication()).StartDossierMaker(Case, "0001", out ermsg);
                Assert.Equal(new[] { "请安装卷宗制作端！" }, ui.Boxes);
            }

            // The key's "URL Protocol" value points at a file that does not exist. Starting it
            // fails, which is reported both in ermsg and in a box.
            Registry.ClassesRoot.CreateSubKey("RecEFileMaker").SetValue("URL Protocol", Path.Combine(dir, "missing.exe"));
            using (var ui = new Ui())
            {
                new StartupDossierMaker(LoginTests.Communication()).StartDossierMaker(Case, "0001", out ermsg);
                Assert.NotEmpty(ermsg);
                Assert.StartsWith("启动制作端失败。", ui.Boxes.Single());
            }

            // Pointing at the real executable gives an empty ermsg.
            Registry.ClassesRoot.CreateSubKey("RecEFileMaker").SetValue("URL Protocol", maker);
            new StartupDossierMaker(LoginTests.Communication()).StartDossierMaker(Case, "0001", out ermsg);
            Assert.Equal("", ermsg);
            string calls = Path.Combine(dir, "UpdaterCalls.txt");
            // The program runs on its own, so this polls for its record file for up to 100 × 100
            // ms, which is 10 s.
            for (int i = 0; i < 100 && !File.Exists(calls); i++) System.Threading.Thread.Sleep(100);
            // The second space-separated token of the recorded command line is the encrypted hex.
            string hex = File.ReadAllText(calls).Trim().Split(' ')[1];
            // For Case the plain text ends with "@示例检刑诉受[2026]1号@100100": the ';' becomes '@', and
            // a further '@' precedes the case number.
            Assert.EndsWith("@示例检刑诉受[2026]1号@100100", Decrypt(hex, "ENCRYPTION_KEY_PLACEHOLDER"));
        }

        private static string Decrypt(string hex, string key)
        {
            // The key is the MD5 of the UTF-8 key text as 32 upper-case hex characters. Its first
            // 8 characters, taken as ASCII bytes, serve as both the DES key and the IV.
            byte[] keyBytes = Encoding.ASCII.GetBytes(string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(key)).Select(b => b.ToString("X2"))).Substring(0, 8));
            byte[] data = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
            // DESCryptoServiceProvider defaults to CBC with PKCS7 padding, so the final block
            // removes the padding.
            using (var des = new DESCryptoServiceProvider { Key = keyBytes, IV = keyBytes })
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
        }

        [Fact]
        public void Encrypt_is_des_with_the_md5_key_in_upper_case_hex()
        {
            string hex = StartupDossierMaker.Encrypt("0123456789", "k");

            // PKCS7 pads 10 bytes up to 16, which gives 32 hex characters.
            Assert.Equal(32, hex.Length); // 10 bytes pad to 16
            Assert.Equal(hex.ToUpperInvariant(), hex);
            Assert.Equal("0123456789", Decrypt(hex, "k"));
            // Eight bytes already fill a block, so PKCS7 adds a whole block of padding: 16 bytes.
            Assert.Equal(16, StartupDossierMaker.Encrypt("01234567", "k").Length / 2);
        }
    }

    public class AssemblyReferenceCheckTests
    {
        /// <summary>Compiles a RenleRix assembly beside the tests.</summary>
        private static void Compile(string name, string code, params string[] references)
        {
            // The references and the output are .dll files in the bin folder. Any compile error
            // fails the test.
            var options = new CompilerParameters(references.Select(r => Path.Combine(App.Bin, r + ".dll")).ToArray(), Path.Combine(App.Bin, name + ".dll"));
            Assert.Empty(new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, code).Errors);
        }

        /// <summary>Runs the checks in a domain of their own, with the test assemblies loaded.</summary>
        public class Checker : MarshalByRefObject
        {
            public string[] Run()
            {
                // Loading these two assemblies puts the cycle and the missing reference into the
                // checker's domain.
                Assembly.LoadFrom(Path.Combine(App.Bin, "RenleRix.CycleA.dll"));
                Assembly.LoadFrom(Path.Combine(App.Bin, "RenleRix.NeedsGone.dll"));
                var output = new StringWriter();
                // Console output is captured in one writer. Each call's share is cut out by the
                // length of what was written before it.
                Console.SetOut(output);
                AssemblyReferenceCheck.loadAssemblies();
                string first = output.ToString();
                AssemblyReferenceCheck.loadAssemblies1();
                string second = output.ToString().Substring(first.Length);
                // The second call to loadAssemblies1 must write nothing; the test checks this as
                // output[2].
                AssemblyReferenceCheck.loadAssemblies1();
                return new[] { first, second, output.ToString().Substring(first.Length + second.Length) };
            }
        }

        [Fact]
        public void The_checks_report_reference_cycles_and_references_that_fail_to_load()
        {
            Compile("RenleRix.CycleA", "namespace A { public class First { } }");
            Compile("RenleRix.CycleB", "namespace B { public class Second : A.First { } }", "RenleRix.CycleA");
            // Recompiling CycleA against CycleB, which itself derives from CycleA, makes the two
            // assemblies reference each other.
            Compile("RenleRix.CycleA", "namespace A { public class First { } public class Back { public B.Second S = new B.Second(); } }", "RenleRix.CycleB");
            Compile("RenleRix.Gone", "namespace G { public class Lost { } }");
            Compile("RenleRix.NeedsGone", "namespace N { public class Uses : G.Lost { } }", "RenleRix.Gone");
            // Deleting Gone after NeedsGone is built leaves a reference that cannot load.
            File.Delete(Path.Combine(App.Bin, "RenleRix.Gone.dll"));
            // A separate domain starts with fresh static state and can be unloaded, so the
            // compiled files can then be deleted.
            AppDomain domain = AppDomain.CreateDomain("checks", null, new AppDomainSetup { ApplicationBase = App.Bin });
            try
            {
                // Checker derives from MarshalByRefObject, so Run executes in the new domain and
                // only the strings come back.
                var checker = (Checker)domain.CreateInstanceAndUnwrap(typeof(Checker).Assembly.FullName, typeof(Checker).FullName);
                string[] output = checker.Run();

                Assert.Contains("RenleRix.CycleA->RenleRix.CycleB->RenleRix.CycleA->", output[0]);
                Assert.Contains("DLL:RenleRix.Gone,", output[0]);
                Assert.EndsWith("Done" + Environment.NewLine, output[0]);
                Assert.Contains("DLL:RenleRix.Gone,", output[1]);
                Assert.Equal("", output[2]); // once per process
            }
            finally
            {
                // The domain is unloaded first, before the files that were loaded into it are
                // deleted.
                AppDomain.Unload(domain);
                foreach (string f in new[] { "RenleRix.CycleA", "RenleRix.CycleB", "RenleRix.NeedsGone" })
                    File.Delete(Path.Combine(App.Bin, f + ".dll"));
            }
        }
    }

    public class StartUpChecksTests
    {
        /// <summary>A start that ends after the cache move and the configuration (no config.client).</summary>
        private static App.Run StartWithoutIce(string dir)
        {
            // With config.client gone, the run stops once the cache move and configuration steps
            // are done.
            File.Delete(Path.Combine(dir, "config", "config.client"));
            return App.Start(dir, "OK", App.Base64("{}"));
        }

        [Fact]
        public void The_cache_folders_move_to_the_backup_folder_once()
        {
            string dir = App.FreshCopy();
            // The backup folder sits beside the copy. The stored folder is the TempFolderLocation
            // named in LocalConfig.xml below.
            string backup = Path.Combine(Path.GetDirectoryName(dir), "统一业务文书备份");
            string stored = Path.Combine(Path.GetDirectoryName(dir), "旧缓存");
            Directory.CreateDirectory(Path.Combine(dir, "TEMP", "案件1", "文书"));
            File.WriteAllText(Path.Combine(dir, "TEMP", "案件1", "文书", "1.doc"), "doc");
            Directory.CreateDirectory(Path.Combine(stored, "案件2"));
            File.WriteAllText(Path.Combine(stored, "案件2", "2.doc"), "doc");
            File.WriteAllText(Path.Combine(stored, "3.doc"), "doc");
            Directory.CreateDirectory(Path.Combine(dir, "Config"));
            File.WriteAllText(Path.Combine(dir, "Config", "LocalConfig.xml"), "<LocalConfig><TempFolderLocation>" + stored + "</TempFolderLocation></LocalConfig>");

            StartWithoutIce(dir);

            // The contents of TEMP and of the stored folder, both nested folders and loose files,
            // end up together in the backup folder. Both sources are removed, and LocalConfig.xml
            // now names the backup folder.
            Assert.Equal("doc", File.ReadAllText(Path.Combine(backup, "案件1", "文书", "1.doc")));
            Assert.Equal("doc", File.ReadAllText(Path.Combine(backup, "案件2", "2.doc")));
            Assert.Equal("doc", File.ReadAllText(Path.Combine(backup, "3.doc")));
            Assert.False(Directory.Exists(Path.Combine(dir, "TEMP")));
            Assert.False(Directory.Exists(stored));
            Assert.Contains(backup, File.ReadAllText(Path.Combine(dir, "Config", "LocalConfig.xml")));

            // On a second start, new TEMP contents go to the backup folder again and the deleted
            // folder is recreated. A loose file in TEMP's root is moved as well.
            Directory.CreateDirectory(Path.Combine(dir, "TEMP", "案件3"));
            File.WriteAllText(Path.Combine(dir, "TEMP", "loose.txt"), "moved");
            Directory.Delete(backup, true);
            StartWithoutIce(dir);
            Assert.True(Directory.Exists(Path.Combine(backup, "案件3")));
            Assert.Equal("moved", File.ReadAllText(Path.Combine(backup, "loose.txt")));
        }

        [Theory]
        [InlineData("Config/ServiceConfig.xml", "<ServiceConfig><unclosed>")]
        [InlineData("BoxCloser.exe.config", // the configuration of the running program (BoxCloser runs SmartClient.exe)
                     "<configuration><appSettings><add key=\"SupportCustomization\" value=\"maybe\" /></appSettings></configuration>")]
        public void A_bad_start_up_configuration_says_so_and_ends(string file, string content)

        {
            string dir = App.FreshCopy();
            File.WriteAllText(Path.Combine(dir, file), content);

            App.Run run = StartWithoutIce(dir);

            // Either bad file produces exactly one box, and it begins with this message.
            Assert.StartsWith("初始化配置失败，应用程序即将退出！", run.Boxes.Single());
        }
    }
}
