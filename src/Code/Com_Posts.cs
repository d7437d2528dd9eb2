/*
 * Caches the home-page list of latest posts as HTML in a static string. Load clears the cache so
 * the next GetPostsString call rebuilds it.
 */
using System;

/// <summary>
/// 首页最新信息列表（缓存，信息变动后 Load 重新生成）
/// </summary>
public class Com_Posts
{
    private static string cache;

    public static void Load()
    {
        cache = null;
    }

    public static string GetPostsString(int top)
    {
        // The cache keeps the top value from the first build; later calls return the cached text
        // whatever top they pass.
        if (cache == null)
            cache = Posts.PostsList("", "", top);
        return cache;
    }
}
