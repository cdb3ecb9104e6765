/*
 * Shows one map entry, either with name, entry count, type and three stars, or as centered text
 * only. Both SetContent overloads move and toggle the same widgets, so each one sets every
 * position, pivot and label state it relies on to undo what the other left. A click stores the
 * entry in the static Current before running OnMapClick. Index is only what SetIndex stored.
 */
using System.Collections.Generic;
using proto;
using UnityEngine;

namespace UIElements
{
    public class UIMapInfo : UIBase
    {
        private Transform Root_, Label_, GotoButton_;
        private UILabel
            NameLabel_,
            NumLabel_,
            MapTypeLabel_;
        private UIStars
            Stars_;
 
        private BoxCollider
            Button_;

        public int Index { get; private set; }

        public List<EventDelegate> OnMapClick = new List<EventDelegate>();
        public static UIMapInfo Current { get; private set; }

        /// <summary>
        /// The NameLabel, TimeLabel, TypeLabel, Stars, Label and GotoButton children must all
        /// exist; TimeLabel holds the entry count text.
        /// </summary>
        public UIMapInfo(Transform root) : base(root)
        {
            Root_ = root;
            Button_ = root.GetComponent<BoxCollider>();
            NameLabel_ = root.FindChild("NameLabel").GetComponent<UILabel>();
            NumLabel_ = root.FindChild("TimeLabel").GetComponent<UILabel>();
            MapTypeLabel_ = root.FindChild("TypeLabel").GetComponent<UILabel>();
            Stars_ = new UIStars(root.FindChild("Stars"), 3);

            Label_ = root.FindChild("Label");
            GotoButton_ = root.FindChild("GotoButton");
            SetClickTrigger(OnClick);
        }

        private void OnClick()
        {
            Current = this;
            if (IsCurrentEventTrigger() && EventDelegate.IsValid(OnMapClick))
            {
                EventDelegate.Execute(OnMapClick);
            }
        }

        public void SetMapInfoActive(bool bActive)
        {
            Root_.gameObject.SetActive(bActive);
        }

        public void SetContent(int index, List<MapReference> mapList)
        {
            // Re-enabled first, because the text-only overload hides them.
            NumLabel_.gameObject.SetActive(true);
            MapTypeLabel_.gameObject.SetActive(true);

            // An index at or past the list end hides the whole entry and changes nothing else.
            if (index >= mapList.Count)
            {
                SetMapInfoActive(false);
            }
            else
            {
                SetMapInfoActive(true);
                var map = PlayerSys.GetMap(mapList[index].id);
                var map_ref = mapList[index];

                // The remaining count is enter_count minus the recorded count, so 3 and 1 give 2,
                // shown in BlackGreen. With no player record the residue is 0, so the label is red
                // and shows notice 500117 instead of the formatted count.
                var residue = map == null ? 0 : map_ref.enter_count - map.Count;
                var color = residue > 0 ? FontColor.BlackGreen : FontColor.Red;
                var residualCount = map == null ? Global.GetSysNotice(500117) : string.Format(Global.GetSysNotice(500116), residue, map_ref.enter_count);

                NameLabel_.text = map_ref.name;
                NumLabel_.text = residualCount;
                NumLabel_.color = color;
                NameLabel_.pivot = UIWidget.Pivot.Left;
                // These fixed positions restore this overload's layout after the text-only
                // overload has moved the label, the button and the collider center.
                NameLabel_.transform.localPosition = new Vector3(-183, 15, 0);
                Label_.localPosition = new Vector3(0, -48, 0);
                GotoButton_.localPosition = new Vector3(140, -22, 0);
                Button_.center = new Vector3(130, -7, 0);

                // Only map types 0, 2, 8 and 12 get a type text; any other type clears the label.
                switch (map_ref.map_type)
                {
                    case 0:
                        MapTypeLabel_.text = Global.GetSysNotice(6001);
                        break;
                    case 2:
                        MapTypeLabel_.text = Global.GetSysNotice(6002);
                        break;
                    case 8:
                        MapTypeLabel_.text = Global.GetSysNotice(6005);
                        break;
                    case 12:
                        MapTypeLabel_.text = Global.GetSysNotice(6006);
                        break;
                    default:
                        MapTypeLabel_.text = string.Empty;
                        break;
                }
                Stars_.SetStar(map == null ? 0 : map.Score, "icon_x", "icon_x_2");
                Stars_.SetActive(true);
            }
        }

        /// <summary>
        /// Only an index of 0 or below shows the entry; any positive index hides it. desc must
        /// parse as an integer, or int.Parse throws. The values 1 to 3 pick a notice text, and any
        /// other number leaves the name empty.
        /// </summary>
        public void SetContent(int index, string desc, bool show = false)
        {
            if (index > 0)
            {
                SetMapInfoActive(false);
            }
            else
            {
                SetMapInfoActive(true);
                string letter = string.Empty;

                switch (int.Parse(desc))
                {
                    case 1:
                        letter = Global.GetSysNotice(500329);
                        break;
                    case 2:
                        letter = Global.GetSysNotice(500330);
                        break;
                    case 3 :
                        letter = Global.GetSysNotice(500331);
                        break;
                }


                NameLabel_.text = letter;
                NameLabel_.pivot = UIWidget.Pivot.Center;
                NumLabel_.gameObject.SetActive(false);
                MapTypeLabel_.gameObject.SetActive(false);
                Stars_.SetActive(false);

                // show chooses between two centered layouts; in both, the button collider center
                // follows the GotoButton position.
                if (show)
                {
                    NameLabel_.transform.localPosition = new Vector3(0, -15, 0);
                    Label_.localPosition = new Vector3(0, 35, 0);
                    GotoButton_.localPosition = new Vector3(0, -75, 0);
                    Button_.center = new Vector3(0, -75, 0);
                }else
                {
                    NameLabel_.transform.localPosition = new Vector3(0, 22, 0);
                    Label_.localPosition = new Vector3(0, -86, 0);
                    GotoButton_.localPosition = new Vector3(0, -35, 0);
                    Button_.center = new Vector3(0, -35, 0);
                }

            }
        }

        public void SetIndex(int index)
        {
            Index = index;
        }
    }
}
