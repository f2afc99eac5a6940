/*
 * Runs a tap-the-falling-coins minigame on a UI panel. In Start, FallingCoins subscribes to the
 * "earn_some_money" action, and each firing has a GameChance probability of calling StartGame.
 * StartGame resets the score, sets three lives and launches the SpawnCoin coroutine, which hands
 * templates to CreateCoin; CreateCoin reuses an inactive pooled coin or instantiates a new one.
 * Each coin moves itself down in Update and reports back to the singleton through OnCoinCollected
 * when tapped or OnCoinLose when it falls past the bottom. When lives reach zero, StopGame stops
 * spawning, pays out the collected money through a player command and hides every coin.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections.Generic;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(Image))]
public class FallingCoins_Coin : MonoBehaviour, IPointerDownHandler {
    /// <summary>
    /// A coin must be created under a RectTransform parent (CoinsContainer here), because Awake
    /// caches that parent and Update compares the coin's height against its rect.
    /// </summary>
    Image m_img;

    public float Value = 1.0f;
    /// <summary>
    /// Speed in local units per second, set per spawn by FallingCoins.CreateCoin.
    /// </summary>
    float m_velocity;

    RectTransform m_parentRT;

    void Awake()
    {
        m_img = GetComponent<Image>();
        m_parentRT = transform.parent as RectTransform;
    }

    public void SetColor(Color c)
    {
        m_img.color = c;
    }

    public void SetScale(float scale)
    {
        transform.localScale = new Vector3(scale, scale, scale);
    }

    public void SetVelocity(float v)
    {
        m_velocity = v;
    }

    void Update()
    {
        transform.Translate(0, -m_velocity*Time.deltaTime, 0);

        // A coin counts as lost once it is 50 units below the parent rect's bottom, mirroring the
        // spawn point 50 units above the top, so coins enter and leave off-screen.
        if (transform.localPosition.y < m_parentRT.rect.yMin - 50)
        {
            FallingCoins.Instance.OnCoinLose();
            // Deactivating the coin returns it to the pool, since CreateCoin treats any inactive
            // coin as free.
            gameObject.SetActive(false);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // The callback runs before deactivation, so OnCoinCollected still sees the coin at the
        // position where it was tapped.
        FallingCoins.Instance.OnCoinCollected(this);
        gameObject.SetActive(false);
    }
}

public class FallingCoins : MonoBehaviourSingleton<FallingCoins>
{
    [System.Serializable]
    public class CoinTemplate
    {
        public float Value;
        public float Scale;
        public float Velocity;
        public float Chance;
        public Color Color = Color.white;
    }

    public List<CoinTemplate> Templates = new List<CoinTemplate>();

    public float GameChance = 0.05f;

    public GameObject Content;
    public GameObject CoinsContainer;
    public ParticleSystem CollectPS;
    public TextMeshProUGUI MoneyCollected;
    public TextMeshProUGUI LivesLeft;

    public FallingCoins_Coin Prefab;

    Command m_giveMoneyCommand;
    GameAction m_earnMoneyAction;

    /// <summary>
    /// Counts coins taken this round; it shortens spawn intervals and raises coin speeds.
    /// </summary>
    ObscuredInt m_coinsCollected = 0;
    ObscuredInt m_moneyCollected = 0;
    ObscuredInt m_livesLeft = 3;

    /// <summary>
    /// Money per coin of Value 1, copied from the first command of the earn action when a game
    /// starts.
    /// </summary>
    float m_moneyPerCoin;

    AudioSource m_collectCoinAS;

    /// <summary>
    /// Holds every coin ever created; an inactive entry is free to reuse.
    /// </summary>
    List<FallingCoins_Coin> m_pool = new List<FallingCoins_Coin>(); 

    public void Start()
    {
        m_collectCoinAS = GetComponent<AudioSource>();

        m_earnMoneyAction = GameData.GetAction("earn_some_money");
        m_earnMoneyAction.OnAction += OnEarnSomeMoney;

        // The money change is built once with amount "0", and StopGame replaces the amount before
        // each payout.
        m_giveMoneyCommand = new PlayerCommand(PlayerCommandType.Change, "money", "0",true);
        // The minigame panel stays hidden until StartGame.
        Content.gameObject.SetActive(false);
    }

    public void OnEarnSomeMoney(GameAction ga)
    {
        if (Random.value <= GameChance)
        {
            StartGame();
        }
    }

    public void StartGame()
    {
        ScreenFader.Instance.FadeIn();

        Content.SetActive(true);
        m_coinsCollected = m_moneyCollected = 0;
        m_livesLeft = 3;
        UpdateLivesText();
        UpdateMoneyText();

        // Coins pay a multiple of what the triggering action pays; Commands must have at least one
        // entry.
        m_moneyPerCoin = m_earnMoneyAction.Commands[0].Value;

        StartCoroutine(SpawnCoin());
    }

    public void StopGame()
    {
        // This stops the SpawnCoin loop, which otherwise never ends.
        StopAllCoroutines();

        // A round that earned nothing executes no command.
        if(m_moneyCollected > 0)
        {
            m_giveMoneyCommand.GameExpressionValue.SetExpression(m_moneyCollected);
            m_giveMoneyCommand.Execute();
        }

        foreach(var c in m_pool)
        {
            c.gameObject.SetActive(false);
        }

        ScreenFader.Instance.FadeOut();

        Content.SetActive(false);
    }

    IEnumerator SpawnCoin()
    {
        while (true)
        {
            // The wait shrinks by 0.01 s per collected coin, minus up to 0.5 s of randomness. With
            // 30 coins and a random 0.4, the wait is 1.1 - 0.3 - 0.4 = 0.4 s; from about 90 coins
            // it stays at the 0.2 s floor.
            float t = 1.1f - 0.01f * m_coinsCollected - Random.Range(0.0f, 0.5f);
            if (t < 0.2f) t = 0.2f;

            yield return new WaitForSeconds(t);

            CoinTemplate template = null;

            // This is rejection sampling: a uniformly picked template is kept with probability
            // Chance, so Templates must be non-empty and at least one Chance must be above zero
            // for the loop to finish.
            while(template == null)
            {
                template = Templates[Random.Range(0, Templates.Count)];

                if (Random.value > template.Chance)
                    template = null;
            }

            CreateCoin(template);
        }
    }

    public void CreateCoin(CoinTemplate t)
    {
        // Only the first inactive coin is taken, so the pool grows only when every coin is falling
        // at once.
        var c = m_pool.Find((x) => !x.gameObject.activeSelf);

        if(c == null)
        {
            c = Instantiate(Prefab, CoinsContainer.transform);
            m_pool.Add(c);
        }

        RectTransform r = transform as RectTransform;

        // The spawn x is kept 50 units inside both edges of this object's rect, and y is 50 units
        // above its top.
        Vector3 pos = new Vector3(Random.Range(r.rect.xMin + 50.0f, r.rect.xMax - 50.0f), r.rect.yMax + 50.0f, 0);
        c.transform.localPosition = pos;
        c.Value = t.Value;
        c.SetColor(t.Color);
        c.SetScale(t.Scale);
        // The speed range widens upward as coins are collected. For Velocity 100 with 20 coins
        // collected, it is 99.9 to 100.5.
        c.SetVelocity(Random.Range(t.Velocity - 0.1f, t.Velocity + 0.3f   + 0.01f*m_coinsCollected ));

        c.gameObject.SetActive(true);
    }

    public void OnCoinCollected(FallingCoins_Coin c)
    {
        m_coinsCollected++;
        // Convert.ToInt32 rounds to the nearest integer, with halves going to even. A coin with
        // Value 2 and 15 per coin adds 30.
        m_moneyCollected += System.Convert.ToInt32(c.Value * m_moneyPerCoin);
        UpdateMoneyText();

        if(m_collectCoinAS != null)
            m_collectCoinAS.Play();

        CollectPS.transform.localPosition = c.transform.localPosition;
        // After taking the coin's position, the burst is moved one unit along negative z.
        CollectPS.transform.Translate(0,0,-1);
        CollectPS.Play(true);
    }

    public void OnCoinLose()
    {
        m_livesLeft--;

        // StopGame runs before the text update, so the label is left showing 0.
        if (m_livesLeft <= 0)
            StopGame();

        UpdateLivesText();
    }

    public void UpdateMoneyText()
    {
        // Positive amounts show as "$1,234" and negative as "-$1,234"; zero uses the first section
        // and shows "$0".
        MoneyCollected.text = string.Format("{0:$#,0;-$#,0}", m_moneyCollected);
    }

    public void UpdateLivesText()
    {
        LivesLeft.text = string.Format("{0:0}", m_livesLeft);
    }


}
