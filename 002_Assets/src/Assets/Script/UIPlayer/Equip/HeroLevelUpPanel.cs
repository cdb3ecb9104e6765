using System.Collections.Generic;
using UnityEngine;
using UIElements;

/// <summary>
/// 英雄升级: 列出背包里的经验药水, 点一瓶就给当前英雄喝下
/// </summary>
public class HeroLevelUpPanel : MonoBehaviour
{
    private const int POTION_COUNT = 4;

    private readonly List<UIItem> Potions_ = new List<UIItem>();
    private List<ClientItem> PotionItems_ = new List<ClientItem>();
    private ClientRole Role_;

    public ClientRole OldRole { get; private set; }                         // 升级前的英雄信息

    void Awake()
    {
        for (int i = 0; i < POTION_COUNT; i++)
        {
            UIItem potion = new UIItem(transform.FindChild("Potions/" + i));
            potion.SetIndex(i);
            potion.SetClickTrigger(OnPotionClick);
            Potions_.Add(potion);
        }
    }

    public void OnRegEvent()
    {
        PackageSys.OnUpdatePackage += PackageSys_OnUpdatePackage;
    }

    public void OnUnregEvent()
    {
        PackageSys.OnUpdatePackage -= PackageSys_OnUpdatePackage;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public bool GetActiveSelf()
    {
        return gameObject.activeSelf;
    }

    public void SetUIContent(ClientRole role)
    {
        Role_ = role;
        ShowPotions();
    }

    private void ShowPotions()
    {
        PotionItems_ = PackageSys.GetAllExpPotion();
        for (int i = 0; i < POTION_COUNT; i++)
        {
            Potions_[i].SetActive(i < PotionItems_.Count);
            if (i < PotionItems_.Count)
            {
                Potions_[i].SetItem(PotionItems_[i]);
                Potions_[i].SetItemNum(PotionItems_[i].Count);
            }
        }
    }

    private void PackageSys_OnUpdatePackage(int index)
    {
        if (Role_ != null && gameObject.activeSelf)
        {
            ShowPotions();
        }
    }

    private void OnPotionClick()
    {
        ClientItem potion = PotionItems_[UIBase.Current.Index];
        OldRole = ClientRole.Clone(Role_);
        PlayerSys.RoleLevelup(Role_.RoleIndex, new int[] { potion.Index });
        NoviceGuide.Instance.CheckNoviceGuide("Click", "Exp");
    }
}
