/*
 * Tests the services around dialogue: saving variables and dialogue state to local storage and to
 * a stream, the in-game console that shows logger output, and loading the project over HTTP in
 * Italian. For the HTTP test, a local HttpListener serves files from the streaming assets folder,
 * and the FD_STREAMING_ASSETS environment variable is pointed at it. The test then runs engine
 * frames until the asynchronous loads finish. The finally blocks clear the save, the environment
 * variable and the server, so later tests in the shared engine collection are not affected.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DG.Outspoken;
using DG.Outspoken.Core;
using DG.Outspoken.Core.Logging;
using DG.Outspoken.OutspokenConsole;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace FootballDrama.Tests.Outspoken
{
    [Collection(EngineCollection.Name)]
    public class ServiceTests
    {
        [Fact]
        public void SaveAndLoad_RestoresVariablesAndDialogueState()
        {
            Project.Load();
            Dialogue dialogue = Project.LoadCat();
            OutVar.Karma = 2;
            Project.ToChoice(dialogue);
            // Karma 2, then choice 0 (petting). This adds 1 to Karma, sets the local "petted" flag
            // and leads to cat-purr.
            dialogue.Next(0);
            // A new id on each run, so this save never clashes with another one.
            string id = "tests-" + Guid.NewGuid().ToString("N");
            OutspokenSaveManager.Save(id, dialogue.guid, dialogue.GetCurrNode().guid);
            try {
                // Karma and local data are changed after saving, so the asserts can only pass if
                // Load restores them.
                OutVar.Karma = 40;
                OutspokenSaveManager.ResetAllLocalData();
                Assert.False(dialogue.localVars.Exists("petted"));

                OutspokenLoadResult result = OutspokenSaveManager.Load(id);
                Assert.Equal(Project.CatGuid, result.dialogueGuid);
                Assert.Equal("cat-purr", result.nodeGuid);
                // 3 is the saved value (2 plus the pet), not the 40 set afterwards.
                Assert.Equal(3, OutVar.Karma);
                Assert.True(dialogue.localVars.GetBool("petted"));
                DialogueNode choice = dialogue.GetNodeByGuid("rocco-choice");
                Assert.True(choice.HasChoiceAlreadyBeenSelected(0));
                Assert.False(choice.HasChoiceAlreadyBeenSelected(1));
                // The choice history comes back too: choice 0 chosen once, choice 1 never.
                Assert.Equal(1, choice.count);
            } finally {
                // This runs even when an assert fails, so no test saves are left behind.
                OutspokenSaveManager.DeleteSaveData(id);
            }
            Assert.False(OutspokenSaveManager.HasSaveData(id));
        }

        [Fact]
        public void SaveToStream_LeavesTheStreamOpen_ForLoading()
        {
            Project.Load();
            OutVar.Karma = 7;
            using (MemoryStream stream = new MemoryStream()) {
                OutspokenSaveManager.SaveToStream(stream, Project.CatGuid, "cat-purr");
                OutVar.Karma = 1;
                // Saving leaves the stream at its end, so it must be rewound before loading from
                // it.
                stream.Position = 0;
                Assert.Equal("cat-purr", OutspokenSaveManager.LoadFromStream(stream).nodeGuid);
            }
            // Checked after the using block has disposed the stream: Load has already put back the
            // saved Karma of 7 over the later value of 1.
            Assert.Equal(7, OutVar.Karma);
        }

        [Fact]
        public void Console_ShowsLoggerMessages_WhenAllowed()
        {
            Project.Load();
            OutConsole.Open();
            // With the shipped options, Open does nothing.
            Assert.False(OutConsole.isOpen); // Not allowed by the shipped options
            // Both options are set to true before the second Open.
            OutspokenData.I.options.isDebug = OutspokenData.I.options.fooConsoleAllowed = true;
            OutConsole.Open();
            Text log = GameObject.Find("[OutspokenConsole]").transform.Find("_tfLog").GetComponent<Text>();

            Outlogger.Log("Coach", "kick-off");
            // The logged line has the sender, a closing color tag, then "►" and the message.
            Assert.Contains("Coach</color> ► kick-off", log.text);
            Outlogger.logLevel = LogLevel.ErrorsOnly;
            Outlogger.Log("Coach", "offside");
            // At ErrorsOnly, a plain Log call adds nothing to the console.
            Assert.DoesNotContain("offside", log.text);
            OutConsole.ClearLogs();
            Assert.Equal("", log.text);
            OutConsole.Close();
            Assert.False(OutConsole.isOpen);
            // Closing also hides the log's game object, not only the isOpen flag.
            Assert.False(log.gameObject.activeInHierarchy);
        }

        [Fact]
        public void LoadProject_FromUrl_WithItsLocale()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // Port 0 lets the operating system pick a free port. The probe is then stopped, so the
            // HttpListener can bind that port.
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string root = Application.streamingAssetsPath;
            HttpListener server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            // The server loop runs on a background task and is not awaited. Stopping the server in
            // the finally block ends it.
            Task.Run(() => Serve(server, root));
            // The streaming assets root now points at the local server instead of local files.
            Environment.SetEnvironmentVariable("FD_STREAMING_ASSETS", $"http://127.0.0.1:{port}/StreamingAssets");
            try {
                Engine.Reset();
                OutspokenManager.LoadProject(Project.Path, SystemLanguage.Italian);
                // Right after the call the project is not loaded yet, unlike Project.Load with
                // local files.
                Assert.False(OutspokenManager.IsProjectLoaded(Project.Path)); // Web requests answer in later frames
                // RunUntil steps engine frames until the condition holds, and returns false if it
                // never does.
                Assert.True(Engine.RunUntil(() => OutspokenManager.IsProjectLoaded(Project.Path)));
                Assert.Equal("Cat", Actor.ByGuid("act-cat").name);

                Dialogue dialogue;
                OutspokenManager.LoadDialogue(Project.CatGuid, out dialogue);
                // Loading a dialogue from the web is asynchronous too, so the test waits until it
                // shows as loaded.
                Assert.True(Engine.RunUntil(() => OutspokenManager.GetLoadedDialogueByGuid(Project.CatGuid) != null));
                OutVar.CD = "Calchester";
                // The Italian text is used, with the CD variable inserted.
                Assert.Equal("Miao. Benvenuto a Calchester, mister.", Project.Text(dialogue.Start()));
            } finally {
                // Clearing the variable makes later tests load from local files again.
                Environment.SetEnvironmentVariable("FD_STREAMING_ASSETS", null);
                server.Stop();
            }
        }

        /// <summary>
        /// Serves GET requests by mapping the URL path to a file under root, until the listener
        /// stops.
        /// </summary>
        static async Task Serve(HttpListener server, string root)
        {
            while (server.IsListening) {
                HttpListenerContext context;
                try {
                    context = await server.GetContextAsync();
                } catch (Exception) {
                    // GetContextAsync throws once the listener is stopped. Returning here ends the
                    // loop.
                    return;
                }
                // The path is unescaped, and "/StreamingAssets/" is cut from its start. For
                // example, "/StreamingAssets/FootballDrama/a.json" becomes
                // root/FootballDrama/a.json.
                string file = Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Substring("/StreamingAssets/".Length));
                if (File.Exists(file)) {
                    byte[] bytes = File.ReadAllBytes(file);
                    // The length is set before any bytes are written, because the response headers
                    // go out with the first write.
                    context.Response.ContentLength64 = bytes.Length;
                    await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                } else context.Response.StatusCode = 404;
                // Close sends the response, both for a found file and for a 404.
                context.Response.Close();
            }
        }
    }
}
