/*
 * Drives the result panel shown after an online PVP fight. The constructor caches child widgets
 * under the given root. ShowOnlinePVPCommbatEvaluation then sends type 1 to the colosseum handler
 * and type 2 to the strongest-king handler. Each handler first updates the static counters of
 * ColosseumSys or StrongestKingSys, then calls ShowPanel to choose which children are visible.
 */
using UnityEngine;

public class OnlinePVPEvaluation
{
    private Transform Root_;
    private UILabel Score_;
    private UILabel WinTimes_;
    private UILabel Achievement_;
    private UIElements.UIRole Role_;
    private GameObject Record_;
    private GameObject Colosseum_;

    public OnlinePVPEvaluation(Transform root)
    {
        Root_ = root;
        Record_ = root.FindChild("Record").gameObject;
        Score_ = root.FindChild("Record/Score").GetComponent<UILabel>();
        Role_ = new UIElements.UIRole(root.FindChild("Icon"));
        Colosseum_ = root.FindChild("Colosseum").gameObject;
        Transform trans;
        // WinningStreak and Achievement are optional children whose fields stay null when absent.
        // The Achievement label starts hidden.
        trans = root.FindChild("Record/WinningStreak");
        if (trans)
        {
            WinTimes_ = trans.GetComponent<UILabel>();
        }

        trans = root.FindChild("Record/Achievement");
        if (trans)
        {
            Achievement_ = trans.GetComponent<UILabel>();
            Achievement_.gameObject.SetActive(false);
        }
    }

    public void SetActive(bool active)
    {
        Root_.gameObject.SetActive(active);

    }

    public void ShowOnlinePVPCommbatEvaluation(proto.S2CFightResult.Result result, int type)
    {
        Root_.gameObject.SetActive(true);
        // Any other type value only activates the root.
        if (type == 1)
        {
            ShowColosseumPanel(result);
        }
        else if (type == 2)
        {
            ShowStrongestKing(result);
        }
    }

    private void ShowStrongestKing(proto.S2CFightResult.Result result)
    {
        int score = StrongestKingSys.Score;
        int points = StrongestKingSys.Points;
        int power = 0;
        // This fight's score comes from the summed Power of all non-null battle players. A win
        // adds 2 points and power / 10; a loss adds 1 point and power / 20. For example, total
        // power 1234 gives 123 on a win and 61 on a loss.
        ClientRole[] Characters = BattleSys.GetAllPlayer();
        for (int i = 0; i < Characters.Length; i++)
        {
            if (Characters[i] == null)
            {
                continue;
            }
            power += Characters[i].Power;
        }
        Achievement_.gameObject.SetActive(true);
        switch (result)
        {
            case proto.S2CFightResult.Result.Win:
                points += 2;
                score = power / 10;
                Achievement_.text = Global.GetSysNotice(500310) + "+2";
                ++StrongestKingSys.WinTimes;
                break;
            case proto.S2CFightResult.Result.Fail:
                points += 1;
                score = power / 20;
                Achievement_.text = Global.GetSysNotice(500310) + "+1";
                break;
            default:
                break;
        }
        StrongestKingSys.Points = points;
        StrongestKingSys.Score += score;
        ++StrongestKingSys.Times;
        ++StrongestKingSys.AllTimes;
        if (WinTimes_)
        {
            WinTimes_.text = string.Empty;
        }
        Role_.SetIcon(Global.GetHeadIconName());
        Score_.text = Global.GetSysNotice(500170) + score;
        ShowPanel(2);
    }

    private void ShowColosseumPanel(proto.S2CFightResult.Result result)
    {
        ++ColosseumSys.FightTimes;
        ++ColosseumSys.ColosseumTimes;
        if (result == proto.S2CFightResult.Result.Win)
        {
            ++ColosseumSys.WinTimes;
            // The score change comes from the rank row for the current ColosseumLevel: win_score
            // on a win, fail_score for any other result.
            ColosseumSys.ColosseumScore += GlobalConfig.GetColosseumRankReference( ColosseumSys.ColosseumLevel ).win_score;
        }
        else
        {
            ColosseumSys.ColosseumScore += GlobalConfig.GetColosseumRankReference(ColosseumSys.ColosseumLevel).fail_score;
        }
        ShowPanel(1);
    }

    private void ShowPanel(int type)
    {
        // Colosseum_ is always hidden here. The role icon and the record are shown only for type
        // 2, so the colosseum path (type 1) leaves all three hidden.
        Colosseum_.SetActive(false);
        Role_.SetActive(type == 2);
        Record_.SetActive(type == 2);
    }
}
