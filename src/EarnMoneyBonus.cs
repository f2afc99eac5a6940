/*
 * Rewards rapid repeated taps on the "earn_some_money" action with extra money. Each tap adds that
 * action's money amount to a running sum and restarts a three-second countdown. It also raises a
 * multiplier, based on taps per second sampled every five seconds. FixedUpdate drains the
 * countdown faster as the multiplier grows; when it runs out, Finish pays the sum times the
 * multiplier minus the sum, updates the progress view and resets the session. Sound pitch,
 * particle size and the progress bar follow the multiplier.
 */
using System;
using UnityEngine;

public class EarnMoneyBonus : MonoBehaviour
{

    [SerializeField]
    private ProgressView m_progressViewPrefab;

    private ProgressView m_progressView;

    [SerializeField]
    private Color m_progressColor;

    private AudioSource m_sound;

    private GameAction m_earnMoneyAction;
    private Command m_bonusCommand;
    private float m_multiplier = 1;
    private float m_moneySum;
    private float m_clicksPerSecond;
    private float m_clicks;
    private float m_timePassed;

    [SerializeField]
    private const float m_timeCountdownDefault = 3;
    private float m_timeCountdown = m_timeCountdownDefault;
    private bool m_started;
   

    [SerializeField]
    private ParticleSystem m_particleSystem;

    private void Awake()
    {
        m_sound = GetComponent<AudioSource>();
        // A single reusable command whose amount Finish replaces before each payout.
        m_bonusCommand = new PlayerCommand(PlayerCommandType.Change, "money", "0");

        GameController.OnGameRestart += GameRestartHandler;
    }

    private void OnEnable()
    {
        m_earnMoneyAction = GameData.GetAction("earn_some_money");
        m_earnMoneyAction.OnAction += OnAction;
    }

    private void OnDisable()
    {
        m_earnMoneyAction.OnAction -= OnAction;
    }

    private void GameRestartHandler()
    {
        if(m_progressView)
        {
            m_progressView.AllowHide = true;
            m_progressView = null;
        }
        // Zeroing the multiplier and sum makes Finish pay 0 × 0 − 0 = 0, so a restart ends a
        // running session without a bonus. The multiplier is then set back to 1 for the case where
        // Finish did nothing because no session was running.
        m_multiplier = 0f;
        m_moneySum = 0;
        Finish();
        m_multiplier = 1;
    }

    private void Update()
    {
        m_timePassed += Time.deltaTime;
    }

    private void FixedUpdate()
    {
        if (!m_started || GameController.Instance.IsPaused())
            return;

        // The drain grows with the cube of the multiplier. At 1 the three seconds last 3 × 1.4 =
        // 4.2 s of fixed time. At 2 the countdown drops by 8 / 1.4 ≈ 5.7 per second and lasts
        // about 0.5 s.
        m_timeCountdown -= Time.fixedDeltaTime * m_multiplier * m_multiplier * m_multiplier / 1.4f;
        if (m_timeCountdown <= 0)
        {
            Finish();
        }
        else
        {
            if (m_progressView != null)
            {
                m_progressView.SetProgress(m_timeCountdown / m_timeCountdownDefault);
            }
        }
    }

    private void Finish()
    {
        if (m_started)
        {
            // Only the extra over the base earnings is paid: a sum of 100 at multiplier 1.25 pays
            // 25. The NaN and infinity check keeps the command's value finite.
            var sum = m_moneySum * m_multiplier - m_moneySum;
            if (float.IsInfinity(sum) || float.IsNaN(sum))
                sum = 0;
            m_bonusCommand.GameExpressionValue.SetExpression(sum);
            m_bonusCommand.Execute();
            if (m_progressView != null)
            {
                m_progressView.SetText(string.Format("${0:0.#}", m_moneySum * m_multiplier - m_moneySum));
                m_progressView.DelayHide(1f);
                m_progressView.AllowHide = true;
                m_progressView = null;
            }

            m_started = false;
            m_moneySum = 0;
            m_multiplier = 1;
            m_timeCountdown = m_timeCountdownDefault;
            m_timePassed = 0f;
            m_clicks = 0f;
            m_clicksPerSecond = 0f;

            // Stops the rate sampling started on the session's first tap.
            CancelInvoke("FiveSeconds");
            ParticleSystem.MainModule main = m_particleSystem.main;
            main.startSize = 0.01f;
        }
    }

    private void FiveSeconds()
    {
        if (m_clicks == 0 || m_timePassed == 0)
        {
            m_clicksPerSecond = 0;
        }
        else
        {
            // Taps per second over the window since the last sample, e.g. 20 taps in 5 s gives 4.
            m_clicksPerSecond = m_clicks / m_timePassed;
        }
        m_timePassed = 0f;
        m_clicks = 0f;
    }

    private void OnAction(GameAction gameAction)
    {
        // The first tap starts a session, moves this object to the cursor offset 0.3 units up and
        // right, and starts sampling the tap rate every five seconds.
        if (!m_started)
        {
            Vector3 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            m_started = true;
            mouse.z = 0;
            mouse.x += 0.3f;
            mouse.y += 0.3f;
            transform.position = mouse;

            InvokeRepeating("FiveSeconds", 0f, 5f);
        }

        // The progress view and sound only appear once the multiplier has passed 1.02.
        if (m_multiplier > 1.02f)
        {
            CreateProgressView();
            m_sound.pitch = m_multiplier - 0.2f;
            m_sound.Play();
        }
        UpdateParticle();

        m_clicks++;

        Command command = null;
        foreach (var c in gameAction.Commands)
        {
            if (c.State == "money")
            {
                command = c;
                break;
            }
        }

        m_moneySum += Convert.ToSingle(command.GameExpressionValue.Value);

        // Until a sample yields a nonzero rate, taps add money but leave the multiplier alone. The
        // rate is capped at 10, cubed and divided by 5, and the step shrinks as the multiplier
        // grows. At 5 taps/s add is 25, so a multiplier of 1 becomes 1.25; at 10 taps/s it becomes
        // 3.
        if (m_clicksPerSecond != 0)
        {
            if (m_clicksPerSecond > 10)
                m_clicksPerSecond = 10f;
            var add = m_clicksPerSecond * m_clicksPerSecond * m_clicksPerSecond / 5;
            if (add > 0.001f)
                m_multiplier += add / (m_multiplier * 100);

        }

        // Each tap refills the countdown, so a session lasts as long as taps arrive faster than it
        // drains.
        m_timeCountdown = m_timeCountdownDefault;

        UpdateText();
    }

    private void UpdateParticle()
    {
        Vector3 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mouse.z = 0f;
        m_particleSystem.transform.position = mouse;
        ParticleSystem.MainModule main = m_particleSystem.main;
        // Particle size follows the multiplier, 0.45 at 1; Finish shrinks it back to 0.01.
        main.startSize = m_multiplier - 0.55f;
        m_particleSystem.Emit(1);
    }

    private void CreateProgressView()
    {
        if (m_progressView == null)
        {
            m_progressView = ProgressView.Get("fast_tap_bonus");
            m_progressView.AllowHide = false;
            m_progressView.SetColor(m_progressColor);
            m_progressView.SetName(LanguageController.GetStringByID("fast_tap_bonus").ToUpper());
        }
    }

    private void UpdateText()
    {
        if (m_progressView != null)
        {
            // Shows the base sum and the bonus fraction, e.g. "+$100 x 0.25" for a sum of 100 at
            // multiplier 1.25.
            m_progressView.SetText(string.Format("+${0:#} x {1:0.0#}", m_moneySum, m_multiplier - 1f));
        }
    }
}
