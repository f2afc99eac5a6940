using UnityEngine;
using UnityEngine.UI; 
using TMPro;

/// <summary>
/// Кнопка выкупает золото, позволяет обналичить выигрыш
/// </summary>
public class ExchangeGoldButton : MonoBehaviour {

    Button m_btn;
    //Сумма получаемая в результате обналичивания
    [SerializeField]
    TextMeshProUGUI m_moneyText;
    State m_scoreState;

    // Use this for initialization
    void Awake () {
        //Слушаем нажатие кнопки
        m_btn = GetComponent<Button>();
        // The button stays disabled until Start checks the gold balance.
        m_btn.onClick.AddListener(OnClick);
        //Отключаем ее пока не накопится необходимое количество золота
        m_btn.interactable = false;
	}

    void OnScoreChanged(State state)
    {
        // The displayed sum is re-read whenever total score changes, because the exchange rate is
        // read from ExchangeGoldToMoney each time.
        m_moneyText.text = ExchangeGoldToMoney.ExchangeRate.ToString("+$#,0");
    }
    //Обработчик событий изменения золота
    void OnGoldChanged(State s)
    {
        //Достаточно ли его для обмена
        m_btn.interactable = ExchangeGoldToMoney.IsEnoughGold();
    }

    /// <summary>
    /// Subscriptions are done in Start rather than Awake because the player states must exist
    /// first; they are never removed here.
    /// </summary>
    private void Start()
    {
        //Подписываемся на изменения золота
        Player.Instance.GetPlayerState("gold").OnStateChanged += OnGoldChanged;
        //Достаточно ли его для обмена
        m_btn.interactable = ExchangeGoldToMoney.IsEnoughGold();
        //Отображем сумму обмена
        m_moneyText.text = ExchangeGoldToMoney.ExchangeRate.ToString("+$#,0");

        m_scoreState = Player.Instance.GetPlayerState("total_score");
        m_scoreState.OnStateChanged += OnScoreChanged;
    }

    void OnEnable()
    {

    }

    /// <summary>
    /// The game is refreshed after the exchange so other panels show the new balances.
    /// </summary>
    void OnClick()
    {
        //Вызываем обмен
        ExchangeGoldToMoney.ExchangeGold();
        //Обновляем панель
        MonoBehaviourSingleton<GameController>.Instance.UpdateGame();
    }

}
