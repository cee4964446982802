using System;
using System.IO;
using System.Linq;
using ColorTwist;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Plays the engine's part: loads the Game scene, then runs frames and takes a user's taps as typed commands.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string save = "save";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[i + 1]));
                else if (args[i] == "--save") save = args[i + 1];
            }
            Directory.CreateDirectory(save);
            Application.persistentDataPath = Path.GetFullPath(save);
            Screen.SetResolution(1080, 1920, true);
            EngineHost.RegisterScene(GameScene.Name, GameScene.Build);
            EngineHost.LoadScene(GameScene.Name);
            EngineHost.Frame();
            Console.WriteLine(Status());

            string line;
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                try
                {
                    Console.WriteLine(Run(line) ?? Status());
                }
                catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
                {
                    Console.WriteLine("bad command: " + line);
                }
            }
            Quit();
            return 0;
        }

        /// <summary>
        /// Runs one typed command; returns an error to print instead of the status line, or null.
        /// </summary>
        public static string Run(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "click":
                    Button button = Buttons().FirstOrDefault(b => b.name == words[1]);
                    if (button == null) return "no active button " + words[1] + "; active: " + string.Join(", ", Buttons().Select(b => b.name));
                    button.onClick.Invoke();
                    EngineHost.Frame();
                    return null;
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    EngineHost.Frames(2);
                    return null;
                case "wait":
                    EngineHost.Frames((int)Math.Round(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) * 60));
                    return null;
                case "ad":
                    Injector.Get<AdsService>().ShowRewardedAd(words[1], words.Length > 2 ? int.Parse(words[2]) : 0);
                    EngineHost.Frame();
                    return null;
                case "pause":
                case "resume":
                    EngineHost.SendToAll("OnApplicationPause", words[0] == "pause");
                    EngineHost.Frame();
                    return null;
                case "quit":
                    Application.Quit();
                    return null;
                default:
                    return "unknown command " + words[0] + "; commands: click NAME, key NAME, wait SECONDS, ad KEY [VALUE], pause, resume, quit";
            }
        }

        /// <summary>
        /// Sends OnApplicationQuit, as the engine does when the app ends.
        /// </summary>
        public static void Quit()
        {
            EngineHost.SendToAll("OnApplicationQuit");
            Console.WriteLine("quit");
        }

        static Button[] Buttons()
        {
            return UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.isActiveAndEnabled).ToArray();
        }

        /// <summary>
        /// One line: game time, shown panel, score, best, diamonds, lives, ball colour, next rotatable platform's colour,
        /// ball position, music icon, the ball's character and the open popup (last, as its text may hold spaces).
        /// </summary>
        public static string Status()
        {
            GameManagerGUI gui = UnityEngine.Object.FindObjectOfType<GameManagerGUI>();
            string panel = gui == null ? "-" : new[] { gui.QuitGameGUI, gui.PauseGameGUI, gui.StartGUI, gui.GameOverGUI, gui.ReviveGUI, gui.StoreGUI, gui.TutorialGUI }
                .Where(o => o.activeSelf).Select(o => o.name).DefaultIfEmpty("none").First();
            GameManager game = UnityEngine.Object.FindObjectOfType<GameManager>();
            ScoreManager score = UnityEngine.Object.FindObjectOfType<ScoreManager>();
            PlayerBall ball = game == null ? null : game.Player;
            Platform next = game == null ? null : game.GetNextRotatablePlatform();
            MusicToggle music = gui == null ? null : gui.GetComponentInChildren<MusicToggle>(true);
            string popup = gui == null ? "-" : gui.HighScorePopUpGUI.activeSelf ? gui.HighScorePopUpGUI.name
                : gui.AchievementPopUpGUI.activeSelf ? gui.AchievementPopUpGUI.name + ":" + gui.AchievementPopUpGUI.GetComponentInChildren<Text>().text : "none";
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "t={0:0.00} panel={1} score={2} best={3} diamonds={4} lives={5} ball={6} next={7} pos={8} music={9} character={10} popup={11}",
                Time.time, panel, score?.Score, score?.HighScore, score?.TotalDiamonds, game?.PlayerLives,
                ball ? ball.Color.ToString() : "-", next ? next.CurrentColor.ToString() : "-", ball ? ball.transform.position.ToString() : "-",
                music ? (music.MusicOnIcon.gameObject.activeSelf ? "on" : "off") : "-",
                ball ? ball.ModelContainer.transform.GetChild(0).name.Replace("(Clone)", "") : "-", popup);
        }
    }
}
