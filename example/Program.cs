/*
 * Drives the game-state scripts from a console: five command-line arguments set up the match,
 * every bus event gets a printing handler, and four scripts share one GameObject. Each input line
 * then runs one command and prints a status line. The remaining seconds in that line come only
 * from the OnRemainingGameTimeTick handler, which writes a captured local. End of input or quit
 * destroys the GameObject, so each script gets OnDisable and then OnDestroy.
 */
using System;
using System.Globalization;
using Core.Messaging;
using Core.Messaging.UI;
using GameState;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Does the engine's part: puts the scripts on one GameObject, injects the match data given on
    /// the command line, then carries out one command a line from standard input.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Real seconds per frame. For example, step 3 runs Math.Round(3 / 0.25) = 12 frames, while
        /// step 0.1 rounds 0.4 down to 0 frames and so does nothing.
        /// </summary>
        private const float FrameSeconds = 0.25f;

        private const string Commands = "commands: step SECONDS | help | pause | continue | draft | levelup N | draftclosed | "
            + "lootbox | claim | skip | death | revive | gameover won|lost | add N | pay N | quit";

        /// <summary>
        /// Needs at least five arguments: args[0] to args[2] and args[4] as invariant-culture
        /// numbers, and args[3] as true or false. Too few arguments or unparsable ones throw.
        /// </summary>
        public static void Main(string[] args)
        {
            var minutes = Number(args[4]);
            // Shown until the first tick arrives; for example, 20 minutes start it at 1200 s.
            var remaining = minutes * 60;
            // The handlers go on before any script is added, so events raised from Awake, OnEnable
            // or InjectData are printed too.
            MessageBus.GameOver += isWon => Console.WriteLine($"GameOver({isWon})");
            MessageBus.PlayerDeathRevivable += () => Console.WriteLine("PlayerDeathRevivable");
            MessageBus.OnTutorial += () => Console.WriteLine("OnTutorial");
            MessageBus.OnTutorialContinue += () => Console.WriteLine("OnTutorialContinue");
            MessageBus.OnGamePaused += isPaused => Console.WriteLine($"OnGamePaused({isPaused})");
            MessageBus.OnResultScreen += () => Console.WriteLine("OnResultScreen");
            MessageBus.ShowReviveButton += () => Console.WriteLine("ShowReviveButton");
            MessageBus.OnRemainingGameTimeTick += seconds => remaining = seconds;
            GameplayMessageBus.OnSkipWave += () => Console.WriteLine("OnSkipWave");
            GameplayMessageBus.LevelUp += choices => Console.WriteLine($"LevelUp({choices})");
            GameplayMessageBus.DraftClosed += () => Console.WriteLine("DraftClosed");
            GameplayMessageBus.GiveLootboxToPlayer += () => Console.WriteLine("GiveLootboxToPlayer");
            GameplayMessageBus.OnClaimCritialTaskLootbox += () => Console.WriteLine("OnClaimCritialTaskLootbox");
            GameplayMessageBus.OnPlayerGetCurrency += delta => Console.WriteLine($"OnPlayerGetCurrency({delta})");
            GameplayMessageBus.OnSpawnMiniboss += isSecondHalf => Console.WriteLine($"OnSpawnMiniboss({isSecondHalf})");
            GameplayMessageBus.OnNextEnemyWave += () => Console.WriteLine("OnNextEnemyWave");
            GameplayMessageBus.OnIncreaseSubwaveAmount += () => Console.WriteLine("OnIncreaseSubwaveAmount");
            GameplayMessageBus.OnSpawnFinalBoss += () => Console.WriteLine("OnSpawnFinalBoss");

            // AddComponent runs Awake and OnEnable at once, but Start waits for the first frame of
            // a step or help command.
            var gameObject = new GameObject();
            var gameTime = gameObject.AddComponent<GameTimeController>();
            gameObject.AddComponent<PauseController>();
            gameObject.AddComponent<GameOverDelay>();
            gameObject.AddComponent<TutorialController>();
            gameTime.InjectData(Number(args[0]), Number(args[1]), Number(args[2]), bool.Parse(args[3]));
            gameTime.InjectData(minutes);

            string line;
            // A line must trim to exactly quit to end the loop; quit now falls through to the
            // command list.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var command = words.Length > 0 ? words[0] : "";
                // A missing or unparsable second word gives 0, so add with no amount adds 0. The
                // invariant culture makes 1.5 parse the same on every machine.
                var number = words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
                switch (command)
                {
                    case "step": Engine.Step(FrameSeconds, (int)Math.Round(number / FrameSeconds)); break;
                    // A pressed button is down for the next frame only, so one frame is run for
                    // the scripts to see it.
                    case "help": Input.PressButton("Help"); Engine.Step(FrameSeconds); break;
                    case "pause": MessageBus.InvokeToggleGamePause(); break;
                    case "continue": MessageBus.InvokeOnTutorialContinue(); break;
                    case "draft": UIMessageBus.InvokeDraftButton(); break;
                    // The casts truncate toward zero, so levelup 2.9 passes 2.
                    case "levelup": GameplayMessageBus.InvokeLevelUp((int)number); break;
                    case "draftclosed": GameplayMessageBus.InvokeDraftClosed(); break;
                    case "lootbox": GameplayMessageBus.InvokeGiveLootboxToPlayer(); break;
                    case "claim": GameplayMessageBus.InvokeOnClaimCritialTaskLootbox(); break;
                    case "skip": GameplayMessageBus.InvokeOnSkipWave(); break;
                    case "death": MessageBus.InvokePlayerDeathRevivable(); break;
                    case "revive": MessageBus.InvokePlayerRevived(); break;
                    // Any other second word, or none at all, goes to default and prints the
                    // command list.
                    case "gameover" when words.Length > 1 && words[1] is "won" or "lost": MessageBus.InvokeGameOver(words[1] == "won"); break;
                    case "add": CurrencyHelper.AddCurrency((int)number); break;
                    case "pay": Console.WriteLine(CurrencyHelper.PayCurrency((int)number) ? "paid" : "not paid: balance too low"); break;
                    default: Console.WriteLine(Commands); break;
                }

                // Printed after every command, unknown ones included; remaining shows at most two
                // decimals.
                Console.WriteLine($"time scale {TimescaleController.CurrentTimescale}, remaining {remaining:0.##} s, "
                    + $"minute {gameTime.GameMinute}, currency {CurrencyHelper.GetCurrencyAmount()}");
            }

            UnityEngine.Object.Destroy(gameObject);
        }

        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
    }
}
