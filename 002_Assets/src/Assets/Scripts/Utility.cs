using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 通用的辅助方法。
/// </summary>
public static class Utility
{
    /// <summary>
    /// 下载是否成功，失败时打印错误。
    /// </summary>
    public static bool CheckWww(WWW www)
    {
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("WWW error: " + www.error);
            return false;
        }
        return true;
    }

    /// <summary>
    /// 创建文件所在的目录。
    /// </summary>
    public static void CreateDirByFilePath(string filePath)
    {
        string dir = Path.GetDirectoryName(filePath);
        if (!string.IsNullOrEmpty(dir))
        {
            Directory.CreateDirectory(dir);
        }
    }

    /// <summary>
    /// 设置物体及其所有子物体的层。
    /// </summary>
    public static void SetLayerRecursively(GameObject go, string layerName)
    {
        SetLayerRecursively(go.transform, LayerMask.NameToLayer(layerName));
    }

    static void SetLayerRecursively(Transform trans, int layer)
    {
        trans.gameObject.layer = layer;
        foreach (Transform child in trans)
        {
            SetLayerRecursively(child, layer);
        }
    }

    /// <summary>
    /// 按名字查找子物体(深度优先，包括孙物体)。
    /// </summary>
    public static Transform FindChildWithName(Transform trans, string name)
    {
        foreach (Transform child in trans)
        {
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindChildWithName(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// 从头播放物体上的所有 Tween。
    /// </summary>
    public static void ResetAndPlayTweeners(GameObject go, bool includeChildren = true)
    {
        UITweener[] tweeners = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
        foreach (UITweener tweener in tweeners)
        {
            tweener.ResetToBeginning();
            tweener.Play(true);
        }
    }

    /// <summary>
    /// 物体上的 Tween 播放完所需的最长时间(延迟 + 时长)。
    /// </summary>
    public static float GetMaxTweenerDuration(GameObject go)
    {
        float max = 0f;
        foreach (UITweener tweener in go.GetComponents<UITweener>())
        {
            max = Mathf.Max(max, tweener.delay + tweener.duration);
        }
        return max;
    }

    /// <summary>
    /// 按万分比取值：value * rate / 10000。
    /// </summary>
    public static int GetValueByRate(int value, int rate)
    {
        return (int)((long)value * rate / GlobalDefine.TEN_THOUSANDS);
    }

    /// <summary>
    /// 解析 "a=1&b=2" 形式的参数。
    /// </summary>
    public static Dictionary<string, string> HttpParseQuery(string query)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        if (string.IsNullOrEmpty(query))
        {
            return result;
        }
        foreach (string pair in query.TrimStart('?').Split('&'))
        {
            if (pair.Length == 0)
            {
                continue;
            }
            int eq = pair.IndexOf('=');
            string key = eq < 0 ? pair : pair.Substring(0, eq);
            string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
            result[Uri.UnescapeDataString(key)] = Uri.UnescapeDataString(value.Replace('+', ' '));
        }
        return result;
    }

    /// <summary>
    /// 数字标签在 duration 秒内从 from 滚动到 to，显示为 "+数值"。
    /// </summary>
    public static IEnumerator NguiRollingIntLabel(UILabel label, int from, int to, float duration)
    {
        float time = 0f;
        while (time < duration)
        {
            label.text = "+" + (from + (int)((to - from) * time / duration));
            yield return null;
            time += Time.deltaTime;
        }
        label.text = "+" + to;
    }
}
