/*
 * Checks the game-state scripts by adding them to one GameObject, raising bus events, running
 * one-second frames with Engine.Step, and asserting on the time scale, the currency and the events
 * raised. Each test gets a fresh instance: the constructor restarts time, the fields collect what
 * handlers record, and Dispose destroys every component added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Core.Loading;
using Core.Messaging;
using Core.Messaging.UI;
using UnityEngine;
using Xunit;

namespace GameState.Tests
{
    /// <summary>
    /// Runs the scripts on the stand-in engine; the buses are static, so the tests of this one
    /// class run one at a time and each destroys the components it added.
    /// </summary>
    public sealed class GameStateTests : IDisposable
    {
        private readonly GameObject gameObject = new GameObject();
        /// <summary>
        /// Names of the raised events, in order, as recorded by Match's handlers and by some of the
        /// tests.
        /// </summary>
        private readonly List<string> raised = new List<string>();
        /// <summary>
        /// Stays at -1 until the first OnRemainingGameTimeTick arrives.
        /// </summary>
        private float remaining = -1;

        public GameStateTests()
        {
            // Sets the time scale back to 1, so a test never starts with time stopped or slowed by
            // the test before it.
            TimescaleController.StartTime();
        }

        public void Dispose() => UnityEngine.Object.Destroy(gameObject);

        /// <summary>
        /// Hooks recorders onto the static buses before adding the controller, then injects the
        /// same first data in every test, followed by the match length in minutes. After this,
        /// Engine.Step(1, n) plays n seconds.
        /// </summary>
        private GameTimeController Match(float minutes, bool minibossOnStart = false)
        {
            GameplayMessageBus.OnNextEnemyWave += () => raised.Add("wave");
            GameplayMessageBus.OnIncreaseSubwaveAmount += () => raised.Add("subwave");
            GameplayMessageBus.OnSpawnMiniboss += isSecondHalf => raised.Add($"miniboss {isSecondHalf}");
            GameplayMessageBus.OnSpawnFinalBoss += () => raised.Add("final boss");
            MessageBus.OnRemainingGameTimeTick += seconds => remaining = seconds;
            var controller = gameObject.AddComponent<GameTimeController>();
            controller.InjectData(60, 300, 150, minibossOnStart);
            controller.InjectData(minutes);
            return controller;
        }

        private int Count(string name) => raised.FindAll(item => item == name).Count;

        [Fact]
        public void AddAndPayCurrencyChangeTheBalanceAndAnnounceTheSignedDeltaButAShortBalanceIsRefused()
        {
            PlayerPreferences.currency = 10;
            var deltas = new List<int>();
            GameplayMessageBus.OnPlayerGetCurrency += deltas.Add;

            CurrencyHelper.AddCurrency(30);
            Assert.True(CurrencyHelper.PayCurrency(15));

            Assert.Equal(25, CurrencyHelper.GetCurrencyAmount());
            Assert.Equal(new[] { 30, -15 }, deltas);

            // 10 + 30 - 15 leaves 25. Since 26 is more than that, the payment is refused, the
            // balance stays and no delta is raised.
            Assert.False(CurrencyHelper.PayCurrency(26));
            Assert.Equal(25, CurrencyHelper.GetCurrencyAmount());
            Assert.Equal(2, deltas.Count);
        }

        [Fact]
        public void FramesRaiseWavesSubwavesMinibossesAndTheRemainingTimeOnTheirIntervals()
        {
            var controller = Match(20);

            Engine.Step(1, 300);

            // 300 one-second frames are expected to give five waves, one subwave and two
            // first-half minibosses.
            Assert.Equal((5, 1, 2), (Count("wave"), Count("subwave"), Count("miniboss False")));
            // 1200 s for 20 minutes, less the 300 s played, leaves 900; the minute is 300 / 60 =
            // 5.
            Assert.Equal(900, remaining);
            Assert.Equal(5, controller.GameMinute);
        }

        [Fact]
        public void SkipWaveBringsTheNextWaveAtOnceAndMovesGameTimeOnByOneInterval()
        {
            Match(20);
            Engine.Step(1, 10);

            GameplayMessageBus.InvokeOnSkipWave();

            Assert.Equal(1, Count("wave"));
            // Remaining is 1190 after ten frames, and the skip takes 60 s more: 1190 - 60 = 1130.
            // The skipped-to wave is the only one raised.
            Assert.Equal(1130, remaining);
        }

        [Fact]
        public void TheFinalBossComesOnceAtTimeOutAfterWhichOnlyWavesGoOnAndMinibossesFollowTheirRules()
        {
            Match(20, minibossOnStart: true);

            // 1260 frames run 60 s past the 1200 s match, so remaining is expected to stop at 0
            // and the final boss to come only once.
            Engine.Step(1, 1260);

            Assert.Equal((21, 3, 1, 0f), (Count("wave"), Count("subwave"), Count("final boss"), remaining));
            // The start miniboss and those before hordeHalfTime (600 s) are first-half ones.
            Assert.Equal((4, 4), (Count("miniboss False"), Count("miniboss True")));
        }

        [Fact]
        public void NothingTicksAtTimeScaleZeroOrAfterGameOver()
        {
            Match(20);
            Engine.Step(1, 10);

            // Engine.Step sets deltaTime to the frame length times the time scale, so at scale 0
            // every frame gives 0 and remaining stays at 1190.
            TimescaleController.StopTime();
            Engine.Step(1, 100);
            Assert.Equal(1190, remaining);

            TimescaleController.StartTime();
            // Time runs again, yet after game over 100 more frames change nothing; nothing was
            // raised in the first ten seconds either.
            MessageBus.InvokeGameOver(false);
            Engine.Step(1, 100);
            Assert.Equal(1190, remaining);
            Assert.Empty(raised);
        }

        [Fact]
        public void EachPauseReasonStopsTimeAndClosingItStartsTimeAgain()
        {
            gameObject.AddComponent<PauseController>();
            // Pairs of opening and closing events; each pair on its own must stop time and then
            // start it again.
            var reasons = new (Action open, Action close)[]
            {
                (MessageBus.InvokeOnTutorial, MessageBus.InvokeOnTutorialContinue),
                (MessageBus.InvokeToggleGamePause, MessageBus.InvokeToggleGamePause),
                (UIMessageBus.InvokeDraftButton, GameplayMessageBus.InvokeDraftClosed),
                (() => GameplayMessageBus.InvokeLevelUp(3), GameplayMessageBus.InvokeDraftClosed),
                (GameplayMessageBus.InvokeGiveLootboxToPlayer, GameplayMessageBus.InvokeOnClaimCritialTaskLootbox),
            };

            foreach (var (open, close) in reasons)
            {
                open();
                Assert.Equal(0, UnityEngine.Time.timeScale);
                close();
                Assert.Equal(1, UnityEngine.Time.timeScale);
            }

            MessageBus.InvokeOnResultScreen();
            Assert.Equal(0, UnityEngine.Time.timeScale);
        }

        [Fact]
        public void ClosingOnePauseReasonKeepsTimeStoppedWhileAnotherIsOpenAndDestroyingRestartsTime()
        {
            var pauseController = gameObject.AddComponent<PauseController>();
            MessageBus.InvokeOnTutorial();
            UIMessageBus.InvokeDraftButton();

            // The tutorial is still open, so closing the draft keeps time at 0; closing the last
            // open reason brings it back to 1.
            GameplayMessageBus.InvokeDraftClosed();
            Assert.Equal(0, UnityEngine.Time.timeScale);

            MessageBus.InvokeOnTutorialContinue();
            Assert.Equal(1, UnityEngine.Time.timeScale);

            // The pause menu is left open when the controller is destroyed; the test expects time
            // running and IsPaused false afterwards.
            MessageBus.InvokeToggleGamePause();
            UnityEngine.Object.Destroy(pauseController);

            Assert.Equal(1, UnityEngine.Time.timeScale);
            Assert.False(MessageBus.IsPaused);
        }

        [Fact]
        public void DeathAndGameOverSlowTimeThenAfterTheRealTimeDelayShowTheirScreenAndStopTimeUntilRevive()
        {
            gameObject.AddComponent<GameOverDelay>();
            gameObject.AddComponent<PauseController>();
            MessageBus.ShowReviveButton += () => raised.Add("revive");
            MessageBus.OnResultScreen += () => raised.Add("result");

            MessageBus.InvokePlayerDeathRevivable();
            // Death slows time to half at once. The screen follows after a real-clock wait, which
            // the half scale does not stretch.
            Assert.Equal(0.5f, UnityEngine.Time.timeScale);
            // Four real seconds are not enough; the fifth frame raises the revive button and stops
            // time.
            Engine.Step(1, 4);
            Assert.Empty(raised);
            Engine.Step(1);
            Assert.Equal(new[] { "revive" }, raised);
            Assert.Equal(0, UnityEngine.Time.timeScale);
            // Opening and closing the tutorial must not restart time while the revive screen holds
            // it at 0.
            MessageBus.InvokeOnTutorial();
            MessageBus.InvokeOnTutorialContinue();
            Assert.Equal(0, UnityEngine.Time.timeScale);
            MessageBus.InvokePlayerRevived();
            Assert.Equal(1, UnityEngine.Time.timeScale);

            MessageBus.InvokeGameOver(true);
            Assert.Equal(0.5f, UnityEngine.Time.timeScale);
            Engine.Step(1, 5);
            Assert.Equal(new[] { "revive", "result" }, raised);
            Assert.Equal(0, UnityEngine.Time.timeScale);
        }

        [Fact]
        public void DestroyingGameOverDelayRestoresTimeScaleAndDropsTheDelay()
        {
            var gameOverDelay = gameObject.AddComponent<GameOverDelay>();
            MessageBus.OnResultScreen += () => raised.Add("result");
            MessageBus.InvokeGameOver(false);

            // Destroying the delay before it ends must restore scale 1. The result screen never
            // comes because Destroy takes the component out of the frame loop.
            UnityEngine.Object.Destroy(gameOverDelay);
            Engine.Step(1, 5);

            Assert.Equal(1, UnityEngine.Time.timeScale);
            Assert.Empty(raised);
        }

        [Fact]
        public void TheFirstRunSavesThatItWasPlayedAndShowsTheTutorialHelpShowsItAgainAndTheNextRunDoesNot()
        {
            File.Delete("PlayerPrefs.txt");
            PlayerPreferences.hasPlayedAtLeastOnce = false;
            MessageBus.OnTutorial += () => raised.Add("tutorial");
            var tutorialController = gameObject.AddComponent<TutorialController>();

            // The first frame runs Start, which is expected to raise the tutorial once and save
            // the played flag to PlayerPrefs.txt.
            Engine.Step(1);
            Assert.Single(raised);
            Assert.Contains("hasPlayedAtLeastOnce=1", File.ReadAllText("PlayerPrefs.txt"));

            // Help is down on the next frame only, so one frame raises the tutorial a second time.
            Input.PressButton("Help");
            Engine.Step(1);
            Assert.Equal(2, raised.Count);

            UnityEngine.Object.Destroy(tutorialController);
            // A new controller now finds the flag set and raises nothing.
            gameObject.AddComponent<TutorialController>();
            Engine.Step(1);
            Assert.Equal(2, raised.Count);
        }

        [Fact]
        public void TimescaleControllerStopsStartsAndSetsTimeScaleClampedToZeroToHundred()
        {
            TimescaleController.StopTime();
            Assert.Equal(0, TimescaleController.CurrentTimescale);
            TimescaleController.StartTime();
            Assert.Equal(1, TimescaleController.CurrentTimescale);
            TimescaleController.SetTimescale(0.5f);
            Assert.Equal(0.5f, TimescaleController.CurrentTimescale);

            // Out-of-range values are clamped: -1 gives 0 and 500 gives 100.
            TimescaleController.SetTimescale(-1);
            Assert.Equal(0, TimescaleController.CurrentTimescale);
            TimescaleController.SetTimescale(500);
            Assert.Equal(100, TimescaleController.CurrentTimescale);
        }
    }
}
