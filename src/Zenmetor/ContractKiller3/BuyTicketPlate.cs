/*
 * Builds one plate for buying an endless-mode ticket from a prefab. Create fills the icon, title
 * and floor labels. When the prefab holds a StoreBuyButton, Create also wires that button to
 * charge the ticket's price. Init then shows either the buy controls with the floor's best score
 * or a not-reached label. RefreshBuyButton re-runs the button setup so the price rules are read
 * again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{

public class BuyTicketPlate : MonoBehaviour
{
    public UITexture ticketIcon;
    public GameObject buyButton;
    public LabelLocalization ticketTitleLabel;
    public LabelLocalization notReachedLabel;
    public LabelLocalization storeyLabel;
    public LabelLocalization scoreLabel;
    
    private StoreBuyButton _buyButton;
    private TicketRef _ticket;
    private Action<TicketRef> _onTicketBought;

    public enum Type
    {
        Gold, 
        Silver, 
        Bronze
    }

    private const string ICON_BASE_PATH = @"GUI/Menu/Textures/EndlessMode/ticket{0}";
    private const string PREFAB_PATH = @"GUI/Menu/Prefabs/BuyTicketPlate";

    private static readonly List<string> _ticketLids = new List<string>() {"LID_GOLD_TICKET", "LID_SILVER_TICKET", "LID_BRONZE_TICKET"};

    public static BuyTicketPlate Create(TicketRef ticket, Type type, Action<TicketRef> onTicketBought)
    {
        BuyTicketPlate retVal = Utils.LoadAndInstantiate(PREFAB_PATH).GetComponent<BuyTicketPlate>();

        // The enum value picks both the icon file and the title. Silver is 1, so the path ends in
        // ticket1 and the title is _ticketLids[1]; the list must keep the enum's order.
        retVal.ticketIcon.mainTexture = Utils.Load(string.Format(ICON_BASE_PATH, (int) type)) as Texture;
        StoreBuyButton buyButton = retVal.buyButton.GetComponentInChildren<StoreBuyButton>();
        retVal._buyButton = buyButton;
        retVal._ticket = ticket;
        retVal._onTicketBought = onTicketBought;

        // The storey label shows floor + 1, while the not-reached label uses floor itself. For
        // floor 4 they show 5 and 4.
        retVal.storeyLabel.nonLocalizedText = Localization.Strings.GetStringFormat("LID_TICKET_STOREY_FORMAT", ticket.floor + 1);
        retVal.ticketTitleLabel.nonLocalizedText = Localization.Strings.GetString(_ticketLids[(int) type]);
        retVal.notReachedLabel.nonLocalizedText = Localization.Strings.GetStringFormat("LID_TICKET_STOREY_NOT_REACHED_FORMAT", ticket.floor);

        if (buyButton == null)
            return retVal;

        retVal._buyButton.Widget.depth = retVal.ticketIcon.depth;

        retVal.InitBuyButton();

        return retVal;
    }

    public void Init(Dictionary<int, long> endlessModeHiScorePerFloor)
    {
        long score;
        // A floor missing from the dictionary leaves score at 0. That hides the buy button, storey
        // and score labels and shows the not-reached label instead.
        endlessModeHiScorePerFloor.TryGetValue(_ticket.floor, out score);

        bool enabled = score > 0;
        _buyButton.gameObject.SetActive(enabled);
        notReachedLabel.gameObject.SetActive(!enabled);
        storeyLabel.gameObject.SetActive(enabled);
        scoreLabel.gameObject.SetActive(enabled);

        if (enabled)
        {
            scoreLabel.nonLocalizedText = Localization.Strings.GetStringFormat("LID_TICKET_SCORE_FORMAT", score.ToString("n0"));
        }
    }

    public void RefreshBuyButton()
    {
        if (_buyButton != null)
        {
            InitBuyButton();
        }
    }

    private void InitBuyButton()
    {
        // The price is 0 while endless fast-forward is on. On a purchase the ticket is passed to
        // the Create callback, then the button is set back to buyable.
        _buyButton.InitRegular(Env.play.rules.GetCurrencyRules().GetEndlessModeTicketCurrency(), Env.play.rules.IsEndlessFastForward() ? 0 : _ticket.price, (c, p) =>
                                           {
                                               LangUtils.InvokeEvent(_onTicketBought, _ticket);
                                               _buyButton.SetEnabledForBuying();
                                           });
    }
}

}
