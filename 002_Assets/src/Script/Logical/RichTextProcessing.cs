using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// 带颜色标记([ff0000]...[-])的对话文字逐字显示: 标记整段跳过, 未闭合的颜色在当前末尾补上[-]
/// </summary>
public class RichTextProcessing : MonoBehaviour
{
    public int CharsPerSecond = 30;

    private UILabel Label_;

    // 可能加在未激活的对话框上(Awake 未执行), 用时再取
    private UILabel Label
    {
        get
        {
            if (Label_ == null)
            {
                Label_ = GetComponent<UILabel>();
            }
            return Label_;
        }
    }

    public void Reset()
    {
        Label.text = string.Empty;
    }

    public IEnumerator ShowStr(string str, bool typewriter)
    {
        Label.text = string.Empty;
        if (!typewriter)
        {
            Label.text = str;
            yield break;
        }

        StringBuilder shown = new StringBuilder();
        int openColors = 0;
        float delay = 1f / CharsPerSecond;
        int offset = 0;
        while (offset < str.Length)
        {
            char ch = str[offset];
            if (ch == '[')
            {
                int end = str.IndexOf(']', offset);
                if (end > 0)
                {
                    string tag = str.Substring(offset, end - offset + 1);
                    if (tag == "[-]")
                        openColors--;
                    else if (tag.Length == 8)       // [rrggbb]
                        openColors++;
                    shown.Append(tag);
                    offset = end + 1;
                    continue;
                }
            }

            shown.Append(ch);
            offset++;
            Label.text = shown.ToString() + Repeat("[-]", openColors);
            yield return new WaitForSeconds((ch == '.' || ch == '\n' || ch == '!' || ch == '?') ? delay * 4 : delay);
        }
        Label.text = str;
    }

    private static string Repeat(string s, int count)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < count; i++)
        {
            sb.Append(s);
        }
        return sb.ToString();
    }
}
