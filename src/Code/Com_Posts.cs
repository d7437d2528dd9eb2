using System;

/// <summary>
/// 首页最新信息列表（缓存，信息变动后 Load 重新生成）
/// </summary>
public class Com_Posts
{
    private static string cache;
    private static int cachedTop;

    public static void Load()
    {
        cache = null;
    }

    public static string GetPostsString(int top)
    {
        if (cache == null || cachedTop != top)
        {
            cache = Posts.PostsList("", "", top);
            cachedTop = top;
        }
        return cache;
    }
}
