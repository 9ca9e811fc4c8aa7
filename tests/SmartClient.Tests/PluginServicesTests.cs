/*
 * Tests the plugin config service that a login registers, the web API request helper, plugin
 * descriptor loading, the view locate service and the worker cache. Each test instance takes a
 * free loopback port, starts DeployApi.exe under mono on it, waits for it to print "listening" and
 * points the servers file at that port. Dispose kills the process, restores the servers file and
 * deletes the view config and last-user files. LogInAndGetPluginService logs in through
 * StartTests.StartApplication and reads the service from the root WorkItem. ViewService builds a
 * LocalConfigViewLocateService over the loaded plugins plus one test plugin mapping ITestView to
 * PluginView.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using OpenShellInterfaces;
using RenleRix.SppConfig;
using RenleRix.TaskManage.Client.Interface;
using SCFBaseLib.Services;
using SmartClient.Backdoor;
using SmartClient.CumstomCABServices;
using SmartClient.CustomCABServices;
using SmartClient.Login;
using Xunit;

namespace SmartClient.Tests
{
    public class PluginServicesTests : IDisposable
    {
        private static readonly string Servers = Path.Combine(App.Bin, "StubData", "servers.json");
        private static readonly string ViewConfigFile = Path.Combine(App.Bin, "Config", "ViewConfig.xml");
        private readonly string _servers = File.ReadAllText(Servers);
        private readonly int _port;
        private Process _api;

        public PluginServicesTests()
        {
            // Binding to port 0 lets the system pick a free port. The listener is stopped at once
            // so that DeployApi.exe can bind the same number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _api = Process.Start(new ProcessStartInfo("mono", "DeployApi.exe " + _port)
            {
                WorkingDirectory = App.Bin,
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Blocks until the API's first output line; any other line fails the constructor, so
            // the test never runs.
            Assert.Equal("listening", _api.StandardOutput.ReadLine());
            // Replaces the fixed address in the servers file with the chosen port; the original
            // text stays in _servers for Dispose.
            File.WriteAllText(Servers, _servers.Replace("127.0.0.1:18090", "127.0.0.1:" + _port));
            // Changes the process-wide current directory, which stays changed after the test ends.
            Environment.CurrentDirectory = App.Bin;
        }

        public void Dispose()
        {
            StopApi();
            File.WriteAllText(Servers, _servers);
            File.Delete(ViewConfigFile);
            File.Delete(LoginTests.LastUserFile);
        }

        private void StopApi()
        {
            // The null check lets a test stop the API early and Dispose call this again without a
            // second kill.
            if (_api == null) return;
            _api.Kill();
            _api.WaitForExit();
            _api = null;
        }

        private static IPluginConfigService LogInAndGetPluginService()
        {
            File.Delete(LoginTests.LastUserFile);
            SmartClientApplication_V2 app = StartTests.StartApplication("{}", ui => ui.Do<LoginForm>(f => Ui.Login(f, "100100", "zhangsan", "123456")));
            // The shell is disposed at once; only the services held by the root WorkItem are read.
            app.Shell.Dispose();
            return app.RootWorkItem.Services.Get<IPluginConfigService>(true);
        }

        [Fact]
        public void A_login_hands_the_unit_addresses_to_the_updater_and_registers_the_plugin_config_service()
        {
            string calls = Path.Combine(Application.StartupPath, "UpdaterCalls.txt");
            File.Delete(calls);

            Assert.IsType<PluginConfigService>(LogInAndGetPluginService());
            // One updater call carries the unit code, the program name and the API address with
            // the chosen port.
            Assert.Equal("AppUpdateProgress 100100 smartclient 127.0.0.1:" + _port, File.ReadAllLines(calls).Single());
        }

        [Fact]
        public void GetConfig_falls_back_to_the_parent_unit_and_keeps_what_it_was_given()
        {
            IPluginConfigService service = LogInAndGetPluginService();

            // The API answers this plugin for the parent unit. An unknown plugin returns the API's
            // message naming the parent unit, as text rather than null.
            Assert.Equal("<Deploy><Server>127.0.0.1</Server></Deploy>", service.GetConfig("CaseCardPlugin"));
            Assert.Equal("单位100000未部署插件NoSuchPlugin", service.GetConfig("NoSuchPlugin"));
            // With the API killed, the same plugin still returns the earlier config, so the
            // service keeps what it was given.
            StopApi();
            Assert.Equal("<Deploy><Server>127.0.0.1</Server></Deploy>", service.GetConfig("CaseCardPlugin"));
        }

        [Fact]
        public void GetConfig_without_addresses_gives_null()
        {
            // With an empty address the service has nothing to ask, and GetConfig returns null.
            File.WriteAllText(Servers, _servers.Replace("127.0.0.1:18090", ""));
            Assert.Null(LogInAndGetPluginService().GetConfig("CaseCardPlugin"));

            // a parent unit that has no row
            File.WriteAllText(Servers, _servers.Replace("127.0.0.1:18090", "127.0.0.1:" + _port).Replace("\"FDWBM\": \"100000\"", "\"FDWBM\": \"100099\""));
            // With the parent unit code changed to one with no row, the result is null rather than
            // the not-deployed message.
            Assert.Null(LogInAndGetPluginService().GetConfig("NoSuchPlugin"));
        }

        [Fact]
        public void WebApiRequest_posts_to_the_api_and_throws_a_failure()
        {
            // ServerURL and ServerPort are static, so they stay set for later tests in the same
            // process.
            WebApiRequest.ServerURL = "127.0.0.1";
            WebApiRequest.ServerPort = _port;

            // A known route returns a body with SIGN true. An unknown route makes both POST and
            // GET throw a WebException whose message holds the 404 status.
            Assert.Contains("\"SIGN\":true", WebApiRequest.PostRequest("{\"cjbh\":\"CaseCardPlugin\",\"dw\":\"100000\"}", "api/API/GetDeploy"));
            Assert.Contains("404", Assert.Throws<WebException>(() => WebApiRequest.PostRequest("{}", "api/API/NoSuchRoute")).Message);
            Assert.Contains("404", Assert.Throws<WebException>(() => WebApiRequest.GetRequest("api/API/NoSuchRoute")).Message);
        }

        /// <summary>
        /// Empty types: the view file maps ITestView to FileView and the test plugin maps it to
        /// PluginView, so the created type shows which source won.
        /// </summary>
        public interface ITestView { }
        public class FileView : ITestView { }
        public class PluginView : ITestView { }
        public class TestWorker : MyTaskWorkerBase { }

        private static LocalConfigViewLocateService ViewService(WorkItem root)
        {
            // The descriptors in the program folder supply the IAboutWindow mapping, and the added
            // plugin supplies ITestView.
            var plugins = PluginLoader.LoadPlugin(new[] { App.Bin });
            plugins.Add(new Plugin { ViewConfigs = { new PluginViewConfig { InterfaceType = typeof(ITestView).AssemblyQualifiedName, ImplementType = typeof(PluginView).AssemblyQualifiedName } } });
            return new LocalConfigViewLocateService(root, plugins);
        }

        [Fact]
        public void The_plugin_descriptor_beside_the_program_is_loaded()
        {
            // Single fails unless exactly one descriptor is found in the program folder.
            Plugin plugin = PluginLoader.LoadPlugin(new[] { App.Bin }).Single();

            Assert.Equal("CaseCardService.Proxy", plugin.IceProxies.Single().Name);
            Assert.Equal("SmartClient.Forms.AboutWindow, SmartClient", plugin.ViewConfigs.Single().ImplementType);
        }

        [Fact]
        public void Create_maps_an_interface_through_the_view_file_before_the_plugins()
        {
            var root = new WorkItem();
            // Without a view file, ITestView falls to the plugin's mapping.
            Assert.IsType<PluginView>(ViewService(root).Create<ITestView>("v1"));
            Assert.IsType<SmartClient.Forms.AboutWindow>(ViewService(root).Create<IAboutWindow>("about"));

            Directory.CreateDirectory(Path.GetDirectoryName(ViewConfigFile));
            // The view file holds a serialized ViewConfig list mapping ITestView to FileView, and
            // a service built after it prefers that mapping to the plugin's.
            File.WriteAllText(ViewConfigFile, "<ArrayOfViewConfig><ViewConfig><InterfaceType>" + typeof(ITestView).AssemblyQualifiedName +
                "</InterfaceType><ImplementType>" + typeof(FileView).AssemblyQualifiedName + "</ImplementType></ViewConfig></ArrayOfViewConfig>");
            IViewLocateService views = ViewService(root);
            ITestView view = views.Create<ITestView>("v2");
            Assert.IsType<FileView>(view);
            // Create stores the view in the root WorkItem under its ID. Passing false returns the
            // stored item, and passing true builds a new one.
            Assert.Same(view, root.Items["v2"]);
            Assert.Same(view, views.Create<ITestView>("v2", false));
            Assert.NotSame(view, views.Create<ITestView>("v2", true));

            // Remove accepts either the ID or the view object, and both take it out of the root's
            // items.
            views.Remove("v2");
            Assert.False(root.Items.Contains("v2"));
            object about = root.Items["about"];
            views.Remove(about);
            Assert.False(root.Items.Contains("about"));
        }

        [Fact]
        public void Create_of_an_unmapped_interface_throws()
        {
            // An interface mapped neither in the file nor in any plugin throws
            // NullReferenceException with a message naming its full type name.
            var error = Assert.Throws<NullReferenceException>(() => ViewService(new WorkItem()).Create<IDisposable>("x"));
            Assert.Equal("未找到接口类型System.IDisposable的实现类型注册信息！", error.Message);
        }

        [Fact]
        public void The_worker_cache_adds_finds_and_clears_workers_through_the_view_service()
        {
            var root = new WorkItem();
            IViewLocateService views = ViewService(root);
            var cache = new WorkerCache();

            cache.Add("w1", typeof(TestWorker).AssemblyQualifiedName, views);
            MyTaskWorkerBase worker = cache["w1"];
            // Adding under an existing key keeps the first worker, as the Same asserts show.
            cache.Add("w1", typeof(TestWorker).AssemblyQualifiedName, views);

            Assert.IsType<TestWorker>(worker);
            Assert.Same(worker, cache["w1"]);
            Assert.Same(worker, root.Items["w1"]);
            // Clear removes the workers from the WorkItem through the view service; afterwards the
            // indexer returns null rather than throwing.
            cache.Clear(views);
            Assert.Null(cache["w1"]);
            Assert.False(root.Items.Contains("w1"));
        }
    }
}
