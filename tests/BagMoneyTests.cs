/*
 * Drives a spawned game through server lines, clicks and typed input, then checks the bag's item
 * grid, the money display and the purchase window. Each test runs inside Run and starts from
 * Spawned. Until polls for results that depend on messages arriving, and Frames steps the engine
 * where only the game's own updates are needed. The server lines use the KIND SUB PAYLOAD form
 * that Server.Command reads.
 */
using System.Linq;
using MyCode;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>J8 the bag, J9 money, J10 the purchase window.</summary>
public class BagMoneyTests
{
    [Fact]
    public void BagShowsItemsTwoARowAndEquipsTheSelectedOne() => Run(() =>
    {
        var me = Spawned();
        var bag = ReciveBag.only.bagDisplayManager;
        Send("2 1 [{\"id\":1,\"prop\":3},{\"id\":2,\"prop\":1}]");
        Assert.True(Until(() => bag.AllLineList.Count > 0));
        Assert.Equal(new[] { 2, 1 }, bag.AllLineList.Select(l => l.hasCount));
        Assert.Null(bag.AllLineList[0].itemUI0.icon.sprite);
        Assert.Equal(("pistol", "3"), (bag.AllLineList[0].itemUI1.icon.sprite.name, bag.AllLineList[0].itemUI1.numberText.text));
        Assert.Equal(("rifle", "1"), (bag.AllLineList[1].itemUI0.icon.sprite.name, bag.AllLineList[1].itemUI0.numberText.text));

        Send("2 1 [{\"id\":1,\"prop\":3},{\"id\":2,\"prop\":1},{\"id\":1,\"prop\":5},{\"id\":2,\"prop\":2}]");
        Assert.True(Until(() => bag.AllLineList.Count == 3));
        // Four entries give three lines, and this single entry shrinks the grid back to one line.
        // Each list therefore replaces the whole bag rather than adding to it.
        Send("2 1 [{\"id\":2,\"prop\":4}]");
        Assert.True(Until(() => bag.AllLineList.Count == 1));
        Frames(1);
        Assert.Equal(2, bag.AllLineList.Single().hasCount);

        Click("Bag", "OnPress");
        Frames(1);
        Assert.True(bag.gameObject.activeSelf);
        // Item1 is the second slot of the one remaining line, where the rifle sits. Selecting it
        // closes the bag, sets WeaponId to 2 and puts a Rifle instance as the right hand's first
        // child.
        Click("Aline(Clone)/Item1", "OnSelect");
        Frames(1);
        Assert.False(bag.gameObject.activeSelf);
        Assert.Equal(2u, me.WeaponId);
        Assert.Equal("Rifle(Clone)", me.HandR.GetChild(0).name);
        Input("stick 0 1");
        // Moving makes the game send movement frames. The check passes once one of them reports
        // WeaponID 2.
        Assert.True(Until(() => Got(2, 0).Any(f => f.text.Contains("\"WeaponID\":2"))));
    });

    [Fact]
    public void MoneyShowsTheTotalWithChangeTagsThatFade() => Run(() =>
    {
        Spawned();
        Send("6 1 {\"MoneyCount\":500}");
        Assert.True(Until(() => MoneyDisplay.MoneyCount == 500));
        Send("6 1 {\"MoneyCount\":450}");
        Assert.True(Until(() => MoneyDisplay.MoneyCount == 450));
        string text = MoneyDisplay.money.text;
        // Going from 0 to 500 and then to 450 leaves a +500 tag followed by a -50 tag, and the
        // text ends with the total of 450.
        Assert.True(text.IndexOf("+500") < text.IndexOf("-50") && text.EndsWith("<size=62>450</size></color>"), text);
        // Until is given a longer limit of 6 here so the -50 tag has time to fade. After that only
        // the green total is left.
        Assert.True(Until(() => !MoneyDisplay.money.text.Contains("-50"), 6));
        Assert.Equal(" <color=green><size=64>$</size><size=62>450</size></color>", MoneyDisplay.money.text);
    });

    [Fact]
    public void PurchaseWindowOffersPacksAndTheFreeAd() => Run(() =>
    {
        Spawned();
        Click("Money", "OnPressPuls");
        Frames(2);
        var window = GameObject.Find("PurchMoneyWindows(Clone)").GetComponent<PurchsWindows>();
        Assert.Equal(("$500", "Get Money Free!"), (window.DisplayGetMoneyCount.text, window.ButtonWord.text));
        Input("set PurchMoneyWindows(Clone)/Slider 70");
        Frames(1);
        // At slider 0 the window offers $500 for free through the ad. At 70 it offers $6000 for
        // $4.99.
        Assert.Equal(("$6000", "Get it $4.99"), (window.DisplayGetMoneyCount.text, window.ButtonWord.text));
        Click("PurchMoneyWindows(Clone)", "OnSelect");

        Input("set PurchMoneyWindows(Clone)/Slider 0");
        Frames(1);
        Click("PurchMoneyWindows(Clone)", "OnSelect");
        Frames(2);
        // Until Advertisement.result is set to Finished, selecting the free pack puts the video
        // error on the board and records nothing under Got(4).
        Assert.EndsWith("<color=red>Error:Video failed to show</color>", Board);
        Assert.Empty(Got(4));

        Advertisement.result = ShowResult.Finished;
        Click("PurchMoneyWindows(Clone)", "OnSelect");
        Assert.True(Until(() => Got(4).Length == 1));
        // With a finished ad there is exactly one entry, and it names pdtID "0".
        Assert.Contains("\"pdtID\":\"0\"", Got(4).Single().text);

        ResqManager.only.PurchMoneyList.Clear();
        Click("PurchMoneyWindows(Clone)", "OnSelect");
        Frames(3);
        Assert.Contains("Error:PurchMoneyList null", Board);
        // With the pack list emptied, selecting reports "PurchMoneyList null" on the board instead
        // of raising a NullReferenceException.
        Assert.DoesNotContain("NullReference", Board);

        Click("PurchMoneyWindows(Clone)", "OnClost");
        Frames(1);
        // OnClost destroys the window, and Unity's overloaded == makes the destroyed component
        // compare equal to null.
        Assert.True(window == null);
    });
}
