/*
 * Drives a match's timed events from per-frame delta time. Once the total game length is injected,
 * the game clock is advanced every frame together with the repeating tickers for waves, subwave
 * growth and minibosses. Each ticker that fires raises a gameplay message. The interval overload
 * of InjectData must run before the total-time overload, because the second one builds the tickers
 * from the intervals stored at that moment. Ticking stops on game over, and a skipped wave
 * advances every ticker by one full wave interval at once.
 */
using Core.Messaging;
using TeppichsTools.Time;
using UnityEngine;

namespace GameState
{
    public class GameTimeController : MonoBehaviour
    {
        [SerializeField,Range(15.0f, 180.0f)] private float nextWaveInterval = 60;
        [SerializeField, Range(1.0f, 300.0f)] private float increaseSubwaveInterval = 300;
        [Space(5)]
        [SerializeField, Range(1.0f, 300.0f)] private float timeBetweenBossSpawns = 150;

        [SerializeField, Range(1, 1200f)] private float hordeHalfTime = 600;

        private bool isGameOver;

        private Ticker gameTimeTicker;
        private RepeatTicker nextWaveTicker;
        private RepeatTicker increaseSubwaveTicker;
        private RepeatTicker spawnMiniBossTicker;
        private Ticker secondHalfHordeTicker;

        [SerializeField] private bool spawnMinibossOnStart;

        /// <summary>
        /// Elapsed whole minutes are the total minus the remaining minutes, truncated; e.g. a
        /// 10-minute game with 150 s remaining gives (int)(10 - 2.5) = 7.
        /// </summary>
        public int GameMinute =>  (int)(totalGameTimeInMinutes - gameTimeTicker.Remaining / 60f);

        private float totalGameTimeInMinutes;

        private bool hasStartedTicking;
        private bool hasSpawnedFinalBoss;

        private void Update()
        {
            // Nothing runs until the total game time is injected, because the tickers are only
            // created there.
            if (gameTimeTicker == null || isGameOver)
            {
                return;
            }

            // The optional opening miniboss is raised on the first Update after injection, not at
            // Start.
            if (!hasStartedTicking)
            {
                hasStartedTicking = true;
                FirstTick();
            }
            
            TickAllTickers(UnityEngine.Time.deltaTime);
        }

        private void OnEnable()
        {
            MessageBus.GameOver += ReactToGameEnd;
            GameplayMessageBus.OnSkipWave += OnSkipWave;
        }

        private void OnDisable()
        {
            MessageBus.GameOver -= ReactToGameEnd;
            GameplayMessageBus.OnSkipWave -= OnSkipWave;
        }

        public void InjectData(float nextWaveInterval, float increaseSubwaveInterval, float timeBetweenBossSpawns, bool spawnMinibossesFromStart)
        {
            this.nextWaveInterval = nextWaveInterval;
            this.increaseSubwaveInterval = increaseSubwaveInterval;
            this.timeBetweenBossSpawns = timeBetweenBossSpawns;
          
            this.spawnMinibossOnStart = spawnMinibossesFromStart;
        }

        public void InjectData(float totalGameTimeInMinutes)
        {
            this.totalGameTimeInMinutes = totalGameTimeInMinutes;
            
            // Minutes are converted to seconds for the game clock; the other tickers take their
            // intervals as seconds.
            gameTimeTicker = new Ticker(totalGameTimeInMinutes * 60);
            nextWaveTicker = new RepeatTicker(nextWaveInterval);
            increaseSubwaveTicker = new RepeatTicker(increaseSubwaveInterval);
            spawnMiniBossTicker = new RepeatTicker (timeBetweenBossSpawns);
            // InjectData never sets hordeHalfTime, so only the serialized value decides when
            // minibosses count as second-half.
            secondHalfHordeTicker = new Ticker(hordeHalfTime);
        }

        private void FirstTick()
        {
            if (spawnMinibossOnStart)
            {
                GameplayMessageBus.InvokeOnSpawnMiniboss(false);
            }
        }

        private void TickAllTickers(float timestepInSeconds)
        {
            gameTimeTicker.Tick(timestepInSeconds);
            // Clamped at 0 so listeners never receive a negative remaining time.
            MessageBus.InvokeOnRemainingGameTimeTick(Mathf.Max(gameTimeTicker.Remaining, 0f));

            // All tickers are advanced before any message is raised, so each one moves by the same
            // step in this call.
            bool nextWave = nextWaveTicker.Tick(timestepInSeconds);
            bool subWaveIncrease = increaseSubwaveTicker.Tick(timestepInSeconds);
            bool spawnMiniBoss = spawnMiniBossTicker.Tick(timestepInSeconds);
            bool secondHalfBoss = secondHalfHordeTicker.Tick(timestepInSeconds);
            // Waves keep coming after time runs out, but subwave increases and minibosses stop.
            bool timeOut = gameTimeTicker.Remaining <= 0;

            // The final boss spawns once, on the first tick where the clock has run out; later
            // ticks find hasSpawnedFinalBoss already set.
            bool spawnFinalBoss = timeOut && !hasSpawnedFinalBoss;

            if (nextWave)
            {
                print($"minute {GameMinute}");
                GameplayMessageBus.InvokeOnNextEnemyWave();
            }

            if (!timeOut && subWaveIncrease)
            {
                GameplayMessageBus.InvokeOnIncreaseSubwaveAmount();
            }

            if (!timeOut && spawnMiniBoss)
            {
                // Passes the half-time ticker's result for this step, so the spawn knows whether
                // it counts as second-half.
                GameplayMessageBus.InvokeOnSpawnMiniboss(secondHalfBoss);
            }


            // finish
            if (spawnFinalBoss)
            {
                hasSpawnedFinalBoss = true;
                GameplayMessageBus.InvokeOnSpawnFinalBoss();
            }
        }

      

        private void ReactToGameEnd(bool isWon)
        {
            // Sets the flag that Update and OnSkipWave check; whether the game was won does not
            // matter here.
            isGameOver = true;
        }

        private void OnSkipWave()
        {
            if (gameTimeTicker == null || isGameOver)
            {
                return;
            }

            // Advances everything in a single step of one wave interval; e.g. with the default 60
            // s, the game clock also loses 60 s and the other tickers move as if that time had
            // passed.
            TickAllTickers(nextWaveInterval);
        }
    }
}
