/*
 * Builds title-screen name entries from strings in which a vertical bar separates a name from one
 * or more post lines. NamePostView shows each entry by filling child Text components named "Name"
 * and "Post". TitleMascot pairs one such entry with a sprite on a child Image. The views find
 * their children lazily on first access and cache them, unless a reference was assigned through
 * the setters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public struct NamePostData
{
    public string name;
    public string post;

    public static NamePostData Create(string data)
    {
        // Everything after the first bar becomes the post, one line per segment: "Ann|Lead|Art"
        // gives name "Ann" and post "Lead", newline, "Art".
        var raw = data.Split('|');
        if(raw.Length == 0)
        {
            return new NamePostData();
        }
        if(raw.Length == 1)
        {
            // With no bar, the whole string is the name and post stays null.
            return new NamePostData() { name = raw[0] };
        }

        var sb = new System.Text.StringBuilder();
        for (int i = 1; i < raw.Length; i++ )
        {
            sb.AppendLine(raw[i]);
        }
        // Trims the last line break added by AppendLine.
        sb.Remove(sb.Length - Environment.NewLine.Length, Environment.NewLine.Length);

        return new NamePostData() { name = raw[0], post = sb.ToString() };
    }

    public static NamePostData[] CreateArray(string[] data)
    {
        var res = new NamePostData[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            res[i] = Create(data[i]);
        }

        return res;
    }
}

public class NamePostView : MonoBehaviour
{
    private Text _name;
    public Text Name
    {
        get
        {
            if (_name == null)
            {
                // Searches only direct children, by exact name.
                _name = transform.FindChild("Name").GetComponent<Text>();
            }
            return _name;
        }
        set { _name = value; }
    }

    private Text _post;
    public Text Post
    {
        get
        {
            if (_post == null)
            {
                _post = transform.FindChild("Post").GetComponent<Text>();
            }
            return _post;
        }
        set { _post = value; }
    }

    public void Set(string name, string post)
    {
        Name.text = name;
        Post.text = post;
    }

    public void Set(NamePostData data)
    {
        Name.text = data.name;
        Post.text = data.post;
    }
}

public class TitleMascot : MonoBehaviour
{
    private Image _mascot;
    public Image Mascot
    {
        get
        {
            if (_mascot == null)
            {
                // Includes inactive objects and takes the first Image found, which may be on this
                // object itself.
                _mascot = GetComponentInChildren<Image>(true);
            }
            return _mascot;
        }
        set { _mascot = value; }
    }

    private NamePostView _namePost;
    public NamePostView NamePost
    {
        get
        {
            if (_namePost == null)
            {
                _namePost = GetComponentInChildren<NamePostView>(true);
            }
            return _namePost;
        }
        set { _namePost = value; }
    }

    public void Set(Sprite mascot, NamePostData data)
    {
        Mascot.sprite = mascot;
        NamePost.Set(data);
    }

    public static GameObject LoadObjectFromResourcePathOrAssetBundleCurrent(string path, string object_name)
    {
        // Path and name are joined without a separator, so path must end with one; returns null
        // when nothing loads or the asset isn't a GameObject.
        return Resources.Load(path + object_name) as GameObject;
    }
}
