/*
 * Wraps the child widgets of one dungeon node, found by name under the given root, and fills them
 * from a map reference and optional progress. The constructor caches the widgets, and
 * SetAllInformation sets the icon, stars, arrows, lock and seat together.
 */
using UnityEngine;
using UIElements;

public class DragDungeonInfo{
	private UnityEngine.Transform Root_;
	private UISprite			  Icon;
	private UIElements.UIStars    Stars_;
	private GameObject 			  Arrows_;
	private GameObject 			  Lock_;
	private UISprite			  Seat_;

	public DragDungeonInfo(Transform root)
	{
		Root_		= root;
		Icon  		= Root_.FindChild ("Icon").GetComponent<UISprite>();
		// A three-star display under the Star node.
		Stars_		= new UIStars (Root_.FindChild ("Star"),3);
		Arrows_		= Root_.FindChild ("Arrows").gameObject;
		Lock_		= Root_.FindChild ("Lock").gameObject;
		Seat_		= Root_.FindChild ("Seat").GetComponent<UISprite>();
	}

	public void SetAllInformation(proto.MapReference mr, bool starsActive,bool arrowsActive,bool lockActive, MapInfo mapInfo = null)
	{
		SetIcon (mr);
		SetStarsActive (starsActive);
		// Stars are filled only when shown; a null mapInfo shows zero stars.
		if(starsActive) SetStars (mapInfo);
		SetArrowsActive (arrowsActive);
		SetLockActive (lockActive);
		SetSeat (mr);
	}

	private void SetStars(MapInfo mapInfo)
	{
		// The map score is used as the star count, and the two sprite names are used for the star
		// states.
		Stars_.SetStar ((mapInfo == null) ? 0 : mapInfo.Score,"icon_x","icon_x_2");
	}
	
	private void SetStarsActive(bool active)
	{
		Stars_.SetActive (active);
	}
	
	private void SetIcon(proto.MapReference mapRef)
	{
		Global.SetSprite(Icon,mapRef.icon_res.ToString(), false);
	}
	
	private void SetArrowsActive(bool active)
	{
		Arrows_.SetActive (active);
	}
	
	private void SetLockActive(bool active)
	{
		Lock_.SetActive (active);
	}
	private void SetSeat(proto.MapReference mr)
	{
		// A seat sprite is set only for map types 0 and 2; any other type leaves the current
		// sprite as it was.
		if (mr.map_type == 0)
			Global.SetSprite (Seat_, "icon_ptdb", false);
		else if (mr.map_type == 2)
			Global.SetSprite (Seat_, "icon_jydb", false);
	}
}
