/*
 * Lays out a line of NGUI widgets from a marked-up string that mixes plain text, sprites and
 * bracketed hyperlinks. Parse works in two passes: it splits the string on "*#" ... "#*" markers
 * into a list of TextInfoStruct entries, then walks that list to create widgets. During the walk,
 * mPos tracks a running cursor and mLine tracks the current row. The CreatTextLabel, CreatSprite
 * and CreatEventLabel methods each place one widget at mPos and return the advanced cursor, which
 * Parse stores back into mPos. Every created widget is kept in mWidgets so that the next Parse
 * call can destroy it before rebuilding.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attached to the parent GameObject by Show; the widgets it creates are children of this
/// transform.
/// </summary>
public class IntegratingTextAndGraphics : MonoBehaviour {
    public enum InfoType {
        Text,
        Sprite,
        Hyperlinks,
    }

    /// <summary>
    /// One parsed segment. An entry with mLine set to 1 marks a line break, and its other fields
    /// stay unset.
    /// </summary>
    public class TextInfoStruct {
        public string mContent;
        public InfoType mType;
        public int mLine;

        /// <summary>
        /// For sprites this holds the placement mode and for hyperlinks the first link argument;
        /// mFunctionParam holds the second link argument.
        /// </summary>
        public string mFunctionName;
        public string mFunctionParam;
    }

    /// <summary>
    /// Local position of the first widget; each new row resets x to this value and steps y down by
    /// mScale.y.
    /// </summary>
    public Vector3 mStartPosition = Vector3.zero;
    /// <summary>
    /// mScale.y is used both as the font size and label height and as the row height.
    /// </summary>
    public Vector3 mScale = new Vector3(18, 18, 1);
    public float mMaxLineWidth = 190;

    private string mStr;          //要解析的字符串
    private Vector2 mNowMaxSize;
    private Vector3 mPos;
    private GameObject mLabelTemplate;
    private GameObject mSpriteTemplate;
    private bool mReposition;
    /// <summary>
    /// Widgets created by the last Parse, destroyed at the start of the next one.
    /// </summary>
    private List<GameObject> mWidgets = new List<GameObject>();

        

    /// <summary>
    /// Float because a "middle" sprite advances it by 0.5; text labels that wrap add whole rows.
    /// </summary>
    public float mLine
    {
        get;
        private set;
    }

    /// <summary>
    /// Setting this rebuilds all widgets from the string and templates stored by the last Parse, so
    /// Parse must have run at least once first.
    /// </summary>
    public bool Reposition
    {
        get { return mReposition; }
        set {
            mReposition = value;
            Parse(mStr, mLabelTemplate, mSpriteTemplate, mStartPosition, mScale, mMaxLineWidth);
        }
    }



    /// <summary>
    /// Returns null without creating anything when str is null or empty or go is null; otherwise it
    /// reuses an existing component on go or adds one.
    /// </summary>
    public static IntegratingTextAndGraphics Show(string str, GameObject go, GameObject labelTemplate, GameObject spriteTemplate, 
        Vector3 startPosition, Vector3 scale, float maxLineWidth)
    {


        if (string.IsNullOrEmpty(str))
        {
            return null;
        }

        if (go == null)
        {
            return null;
        }

        IntegratingTextAndGraphics g = go.GetComponent<IntegratingTextAndGraphics>();
        if (g == null)
        {
            g = go.AddComponent<IntegratingTextAndGraphics>();
        }

        g.Parse(str, labelTemplate, spriteTemplate, startPosition, scale, maxLineWidth);

        return g;
    }

    /// <summary>
    /// 解析包含多种游戏文字，图片的字符串
    /// </summary>
    /// <param name="str">字符串</param>
    /// <param name="labelTemplate">文字模板</param>
    /// <param name="spriteTemplate">图片模板</param>
    /// <param name="maxLineWidth">一行最多显示个数</param>
    public void Parse(string str, GameObject labelTemplate, GameObject spriteTemplate, Vector3 startPosition, Vector3 scale, float maxLineWidth)
    {
        //变量初始化
        mStr = str;
        // All settings are stored in fields so that the Reposition setter can re-run Parse with
        // the same inputs.
        mLabelTemplate = labelTemplate;
        mSpriteTemplate = spriteTemplate;
        mStartPosition = startPosition;
        mPos = startPosition;
        mScale = scale;
        mMaxLineWidth = maxLineWidth;
        mNowMaxSize = Vector2.zero;
        mLine = 0;
        // Null checks skip widgets that have already been destroyed elsewhere.
        for (int w = 0; w < mWidgets.Count; w++)
        {
            if (mWidgets[w] != null)
            {
                Destroy(mWidgets[w]);
            }
        }
        mWidgets.Clear();

        int indexFirst = 0;         //控制符前字符串所在位置
        int indexLast = 0;          //控制符后字符串所在位置
        int index = -1;
        string temp = string.Empty;
        string function = string.Empty;
        string functionName = string.Empty;

        List<TextInfoStruct> mGroup = new List<TextInfoStruct>();

        //将'\\n'替换为*#.#*
        str = str.Replace("\\n", "*#.#*");

        #region 第一次分割根据*#，#*分割字符串
        //根据*#，#*分割字符串
        while (str.Length > 0)
        {
            // Each iteration consumes text from the front of str until nothing is left. For
            // example, "ab*#x=y#*cd" yields "ab", then the marker "x=y", then "cd" on the last
            // iteration.
            temp = string.Empty;
            function = string.Empty;
            functionName = string.Empty;
            indexFirst = str.IndexOf("*#");
            if (indexFirst == -1)
            {
                //将剩下的文字直接添加到列表
                TextInfoStruct tempStruct = new TextInfoStruct();
                tempStruct.mContent = str;
                tempStruct.mType = InfoType.Text;
                mGroup.Add(tempStruct);
                str = str.Remove(0, str.Length);
            }
            else
            {
                //将标注*#之前的文字放到列表
                if (indexFirst > 0)
                {
                    // Text before the marker is emitted as its own Text entry, so that str then
                    // starts with "*#".
                    TextInfoStruct tempStruct = new TextInfoStruct();
                    string strEx = str.Substring(0, indexFirst);
                    tempStruct.mContent = strEx;
                    tempStruct.mType = InfoType.Text;
                    mGroup.Add(tempStruct);
                    str = str.Remove(0, indexFirst);
                }

                // If no closing "#*" is found, the rest of the string, including the opening "*#",
                // is emitted as plain text.
                indexLast = str.IndexOf("#*");       //获取包含#*的部分的长度
                //将*#和#*之间的字符串单独分割
                if (indexLast > 0)
                {
                    // Skips the two "*#" characters. For "*#link=a,b#*rest", indexLast is 10, temp
                    // becomes "link=a,b", and str becomes "rest".
                    temp = str.Substring(2, indexLast - 2);
                    str = str.Remove(0, indexLast + 2);
                }
                //直接将标注*#之后的文字放到列表
                else
                {
                    TextInfoStruct tempStruct = new TextInfoStruct();
                    tempStruct.mContent = str;
                    tempStruct.mType = InfoType.Text;
                    mGroup.Add(tempStruct);
                    str = str.Remove(0, str.Length);
                }

                if (!string.IsNullOrEmpty(temp))
                {
                    index = temp.IndexOf(".");
                }
                else
                {
                    continue;
                }
                //如果找到结构字符，就换行
                if (index >= 0)
                {
                    // Any marker whose content contains a period becomes a line break, including
                    // the "*#.#*" produced by the literal \n replacement.
                    TextInfoStruct tempStruct = new TextInfoStruct();
                    tempStruct.mLine = 1;
                    mGroup.Add(tempStruct);
                }
                else
                {
                    //H1:H2的结构是返回的功能，H1在上一步已经分割完成，所以此处分割H2
                    if (temp.IndexOf("=") > 0)
                    {
                        // Splits at the first "=" only, so "image=a=b" gives the function "image"
                        // and the argument "a=b". Without "=", function stays empty and the
                        // default case emits temp as text.
                        CutString(temp, "=", out function, out functionName);
                    }

                    //判断类型
                    TextInfoStruct tempStruct = new TextInfoStruct();
                    switch (function)
                    {
                        //解析出图片
                        case "image":
                            string img = string.Empty;
                            string downFunction = string.Empty;
                            if (functionName.IndexOf(",") > -1)
                            {
                                // The part before the comma becomes mFunctionName, which
                                // CreatSprite reads as the placement mode, and the part after
                                // becomes mContent, which it reads as the sprite name. Without a
                                // comma, img stays empty and the argument is shown as text.
                                CutString(functionName, ",", out img, out downFunction);
                            }

                            //图片为空，就直接将图片名称放到列表中
                            if (img.Length <= 0)
                            {
                                tempStruct.mContent = functionName;
                                tempStruct.mType = InfoType.Text;
                            }
                            else
                            {
                                tempStruct.mFunctionName = img;
                                tempStruct.mContent = downFunction;
                                tempStruct.mType = InfoType.Sprite;
                            }

                            break;
                        //解析超链接类型
                        case "link":
                            string text = string.Empty;
                            string p1 = string.Empty;
                            string p2 = string.Empty;

                            if (functionName.IndexOf(",") > -1)
                            {
                                // Given "Shop,Open,5", the display text is "Shop", p1 is "Open"
                                // and p2 is "5". With a single comma, p1 holds the rest and p2
                                // stays empty.
                                CutString(functionName, ",", out text, out p1);
                            }
                            if (p1.IndexOf(",") > -1)
                            {
                                CutString(p1, ",", out p1, out p2);
                            }
                            //文字为空，就直接将文字名称放到列表中
                            if (text.Length <= 0)
                            {
                                tempStruct.mContent = functionName;
                                tempStruct.mType = InfoType.Text;
                            }
                            else
                            {
                                tempStruct.mContent = text;
                                tempStruct.mType = InfoType.Hyperlinks;
                                tempStruct.mFunctionName = p1;
                                tempStruct.mFunctionParam = p2;
                            }
                            break;
                        default:
                            tempStruct.mContent = temp;
                            tempStruct.mType = InfoType.Text;
                            break;
                    }

                    mGroup.Add(tempStruct);
                }
            }

        }
        #endregion

        //第二次分割分配坐标
        for (int i = 0; i < mGroup.Count; i++)
        {
            //此时显示为换行
            if (mGroup[i].mLine == 1)
            {
                // A break moves to the next row and returns x to the start column; the y value is
                // always recomputed from mLine.
                mLine++;
                mPos = new Vector3(mStartPosition.x, mStartPosition.y - (mScale.y) * mLine, mStartPosition.z);
            }
            else
            {
                // Keeps the cursor's x and re-derives y, so extra rows added by a wrapped label or
                // a middle sprite take effect for the next entry.
                mPos = new Vector3(mPos.x, mStartPosition.y - (mScale.y) * mLine, mPos.z);
            }

            switch (mGroup[i].mType)
            {
                case InfoType.Text:
                    if (!string.IsNullOrEmpty(mGroup[i].mContent))
                    {
                        // Empty text segments create no widget and leave the cursor unchanged.
                        mPos = CreatTextLabel(mGroup[i].mContent);
                    }

                    break;
                case InfoType.Sprite:
                    mPos = CreatSprite(mGroup[i]);
                    break;
                case InfoType.Hyperlinks:
                    mPos = CreatEventLabel(mGroup[i]);
                    break;
            }
        }
    }

    /// <summary>
    /// 检查最大尺寸
    /// </summary>
    void CheckMaxSize()
    {
        // Tracks the largest x reached and the lowest (most negative) y, so it records how far the
        // content extends right and down.
        if (mNowMaxSize.x < mPos.x)
        {
            mNowMaxSize.x = mPos.x;
        }

        if (mNowMaxSize.y > mPos.y)
        {
            mNowMaxSize.y = mPos.y;
        }
    }

    float GetTheRemainingWidth()
    {
        //获取开始的位置
        float start = mStartPosition.x;

        // Measures how much of mMaxLineWidth is already used since the start column. For start -50
        // and cursor x 40, 90 is used and 100 of 190 remains. If the cursor is negative while
        // start is non-negative, the used width counts as 0.
        float mDVal = 0;
        //获取补位后的位置和开始位置的差值
        if (mPos.x >= 0)
        {
            if (start >= 0)
            {
                mDVal = mPos.x - start;
            }
            else
            {
                mDVal = 0 - start + mPos.x;
            }
        }
        else if (start < 0)
        {
            mDVal = mPos.x - start;
        }

        //用最大的宽度 - 已显示的宽度，刚好是剩余宽度
        return mMaxLineWidth - mDVal;
    }

    /// <summary>
    /// 创建解析好的文字模板
    /// </summary>
    /// <param name="str"></param>
    Vector3 CreatTextLabel(string str)
    {

        //添加
        GameObject go = NGUITools.AddChild(gameObject, mLabelTemplate);
        // AddChild attaches the label under this object. It is tracked for destruction on the next
        // Parse.
        mWidgets.Add(go);


        UILabel label = go.GetComponent<UILabel>();
        go.transform.parent = transform;
        go.transform.localScale = Vector3.one;


        // Font size and height are set from mScale.y before the text is assigned, so a height
        // greater than fontSize afterwards indicates wrapped rows.
        label.fontSize = (int)mScale.y;
        label.height = (int)mScale.y;


        string outStr = string.Empty;
        NGUIText.WrapText(str, out outStr);

        label.text = outStr;
        go.transform.localPosition = mPos;

        mPos += new Vector3(label.width, 0, 0);


        //判断计算百行
        if (label.height > label.fontSize)
        {
            // A wrap adds rows. With fontSize 18 and a resulting height of 54, mLine grows by 2.
            mLine += label.height / label.fontSize - 1;
        }

        CheckMaxSize();

        return mPos;

    }


    /// <summary>
    /// 创建解析好的超链接
    /// </summary>
    /// <param name="data"></param>
    Vector3 CreatEventLabel(TextInfoStruct data)
    {

        //添加超链接
        GameObject go = Instantiate(mLabelTemplate) as GameObject;
        // Created with Instantiate and then reparented, unlike text labels.
        mWidgets.Add(go);
        UILabel label = go.GetComponent<UILabel>();
        go.transform.parent = transform;
        label.transform.localScale = Vector3.one;


        label.fontSize = (int)mScale.y;
        label.height = (int)mScale.y;

        // Stores the bracketed text back into data, so the entry's content changes after it is
        // shown.
        data.mContent = "[" + data.mContent + "]";

        label.text = data.mContent;
        label.color = Color.red;

        //给超链接标签添加碰撞器
        NGUITools.AddWidgetCollider(go);
        // The collider lets the link receive NGUI press and click events; its center is then
        // pushed to z -3.
        BoxCollider box = (go.collider as BoxCollider);

        string outStr = string.Empty;
        NGUIText.WrapText(data.mContent, out outStr);

        // If wrapping would shorten the bracketed text, the link is moved to the start column of
        // the current row rather than being split.
        if (outStr.Length < data.mContent.Length)
        {
            mPos = new Vector3(mStartPosition.x, mStartPosition.y - (mScale.y) * mLine, mStartPosition.z);
        }

        go.transform.localPosition = mPos;

        //修改超链接碰撞器
        if (box)
        {
            box.center = new Vector3(box.center.x, box.center.y, -3);
        }

        mPos += new Vector3(label.width, 0, 0);

        CheckMaxSize();

        return mPos;
    }

    /// <summary>
    /// 创建解析好的图片模板
    /// </summary>
    /// <param name="data"></param>
    Vector3 CreatSprite(TextInfoStruct data)
    {
        //添加图片
        GameObject go = Instantiate(mSpriteTemplate) as GameObject;
        // The sprite is taken from the first atlas in the global list that contains the name. If
        // none matches, atlas ends as the last non-null atlas checked and the size falls back to
        // 53x53.
        mWidgets.Add(go);
        UISprite sprite = go.GetComponent<UISprite>();
        go.transform.parent = transform;
        go.transform.localScale = Vector3.one;

        UISpriteData spriteData = null;
        UIAtlas atlas = null;

        string mSpriteName = data.mContent;
        string mFunctionName = data.mFunctionName;

        List<UIAtlas> mAtlasList = Global.Instance.GetAtlasList();
        for (int i = 0; i < mAtlasList.Count; i++)
        {
            if (mAtlasList[i] == null)
            {
                continue;
            }
            atlas = mAtlasList[i];
            spriteData = atlas.GetSprite(mSpriteName);
            if (spriteData != null)
            {
                break;
            }
        }

        //默认是图片的大小，如果ICON为空，设置图片的大小为ICON的大小
        int w = spriteData != null ? spriteData.width : 53;
        int h = spriteData != null ? spriteData.height : 53;

        sprite.atlas = atlas;
        sprite.width = w;
        sprite.height = h;
        sprite.spriteName = mSpriteName;

        //如果附加方法是换行
        if (mFunctionName == "middle")
        {
            // "middle" draws a 171x2 bar half a row down. The cursor x is reset to 0 rather than
            // to mStartPosition.x, and y is set to -(mScale.y/2 - h/2).
            sprite.pivot = UIWidget.Pivot.Top;
            mLine += 0.5f;
            mPos = new Vector3(mPos.x, 0, 0);
            mPos -= new Vector3(mPos.x, (mScale.y / 2) - (h / 2), 0);

            sprite.width = 171;
            sprite.height = 2;

            go.transform.localPosition = new Vector3(mPos.x, mStartPosition.y - (mScale.y) * mLine, mStartPosition.z);
        }
        else if (mFunctionName == "icon")
        {
            sprite.pivot = UIWidget.Pivot.Center;

            // "icon" centres the sprite at a fixed offset left of the cursor, with per-name
            // adjustments, and does not advance the cursor.
            if (mSpriteName == "ico_chaos38")
            {
                go.transform.localPosition = mPos + new Vector3(-14, 11, 0);
            }
            else if (mSpriteName == "ico_suipiandi")
            {
                go.transform.localPosition = mPos + new Vector3(-25, 0, -1);
            }
            else
            {
                go.transform.localPosition = mPos + new Vector3(-25, 0, 0);
            }
        }
        else if (mFunctionName == "left")
        {
            sprite.pivot = UIWidget.Pivot.Left;

            // "left" places the sprite at the cursor on the current row and advances x by its
            // width. Any other mode assigns no position and leaves the cursor unchanged.
            mPos = new Vector3(mPos.x, mStartPosition.y - (mScale.y) * mLine, mStartPosition.z);
            go.transform.localPosition = mPos;
            mPos += new Vector3(w, 0, 0);

        }
        
        CheckMaxSize();

        return mPos;
    }

    /// <summary>
    /// 字符串截取 
    /// </summary>
    /// <param name="iString">字符串</param>
    /// <param name="iCommand">截取符</param>
    /// <param name="oFirstStr">截取符之前字符</param>
    /// <param name="oLastStr">截取符之后字符</param>
    void CutString(string iString, string iCommand, out string oFirstStr, out string oLastStr)
    {
        // The callers check that iCommand occurs before calling. Only the first occurrence splits,
        // so "a,b,c" with "," gives "a" and "b,c".
        int index = iString.IndexOf(iCommand);
        oFirstStr = iString.Substring(0, index);
        oLastStr = iString.Substring(index + iCommand.Length, iString.Length - (index + iCommand.Length));
    }
}
