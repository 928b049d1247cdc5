using UnityEngine;

/// <summary>
/// What one SNS share posts: the share slot, the picture and the text. A struct, so the static
/// UIManager.snsShareInfo can be written field by field before any share has set it.
/// </summary>
public struct SNSShareInfo
{
    public Enums.SNSShareList idx;
    public Texture2D tex;
    public string ment;

    public SNSShareInfo(Enums.SNSShareList idx, Texture2D tex, string ment)
    {
        this.idx = idx;
        this.tex = tex;
        this.ment = ment;
    }
}
