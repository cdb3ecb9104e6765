/*
 * Binds a player card made of a name label, a head icon sprite and a frame sprite found under the
 * given root. SetPlayer fills the name and icon and then makes the card visible. The "Name",
 * "Icon" and "Frame" children must exist; only a missing component on them is tolerated.
 */
using UnityEngine;

public class UIPlayer
{
    public Transform Root_;
    protected UILabel NameLabel_;
    protected UISprite HeadIcon_;
    protected UISprite Frame_;


    public UIPlayer( Transform root  )
    {
        Root_                      = root;
        NameLabel_                 = root.Find("Name").GetComponent<UILabel>();
        HeadIcon_                  = root.Find("Icon").GetComponent<UISprite>();
        Frame_                     = root.Find("Frame").GetComponent<UISprite>();
    }

    /// <summary>
    /// Uses Unity's implicit bool on the components, so the name or the icon is skipped when its
    /// child lacks the component. The card is shown in every case.
    /// </summary>
    public void SetPlayer( string name,string headIcon )
    {
        if ( NameLabel_ )
        {
            SetName( name );
        }

        if ( HeadIcon_ )
        {
            SetHeadIcon( headIcon );
        }

        SetActive( true );
    }

    public void SetName( string name )
    {
        NameLabel_.text = name;
    }

    public void SetHeadIcon( string headIconName )
    {
        Global.SetSprite( HeadIcon_,headIconName,false);
    }

    public void SetActive( bool active )
    {
        Root_.gameObject.SetActive( active );
    }
}
