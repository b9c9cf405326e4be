using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObvoVan;

public class LevelLoader
{
    #region Events
    /// <summary>
    /// Both handlers receive the shared m_levelsLoaded list, which _finish later drops. Callers
    /// should copy it if they keep it.
    /// </summary>
    public delegate void SignalOnFirstLevelLoadedHandler(List<Level> levels);

    public delegate void SignalOnLevelsLoadedHandler(List<Level> levels);

    public event SignalOnLevelsLoadedHandler SignalOnLevelsLoaded;
    public event SignalOnFirstLevelLoadedHandler SignalOnFirstLevelLoaded;
    #endregion // Events
    
    
    #region Constructors and Cleanup
    public LevelLoader()
    {
        m_levels = new Dictionary<string, Level>();
    }

    public void Destroy()
    {
        if (m_levels != null)
        {
            foreach (KeyValuePair<string, Level> level in m_levels)
            {
                level.Value.Destroy();
            }
            
            m_levels.Clear();
        }

        if (m_levelLoadingCoroutine != null)
        {
            if (Gem.HasInstance)
            {
                Gem.instance.StopCoroutine(m_levelLoadingCoroutine);
            }
        }
        
        SignalOnLevelsLoaded = null;
        SignalOnFirstLevelLoaded = null;
        m_levels = null;
        m_levelsLoaded = null;
        m_levelNamesToLoad = null;
        m_levelLoadingCoroutine = null;
    }
    #endregion // Constructors and Cleanup


    #region Public Methods
    /// <summary>
    /// I will check the cache for loaded levels. If we don't have them, I will queue up making Level classes for 
    /// each of the level names passed in the names list, and call my regular callback and any of the optional callbacks
    /// 
    /// I call the callbacks in the same order as (finisheCallback, firstLevelCallback)
    /// </summary>
    /// <param name="names">The list of level names I need to load.</param>
    /// <param name="finisheCallback">Optional callback for when I'm finished loading all levels.</param>
    /// <param name="firstLevelCallback">Optional callback for when I've finished loading the first level. This is useful for loading the very 
    /// first level ASAP</param>
    public void GetLevels(List<string> names, SignalOnLevelsLoadedHandler finisheCallback = null, 
        SignalOnFirstLevelLoadedHandler firstLevelCallback = null)
    {
        // Just some vars for my loading tightness
        StopLoading();
        m_levelsLoaded     = new List<Level>();
        m_levelNamesToLoad = names;
        m_toLoadIndex      = 0;

        // Set the callbacks if we have them
        if (finisheCallback != null)
        {
            // The callbacks are added with += and cleared only in _finish, so calling GetLevels
            // again before it finishes stacks the handlers.
            SignalOnLevelsLoaded += finisheCallback;
        }
        if (firstLevelCallback != null)
        {
            SignalOnFirstLevelLoaded += firstLevelCallback;
        }

        if ((m_levelNamesToLoad == null) || (m_levelNamesToLoad.Count == 0))
        {
            Debug.LogError("[LevelLoader] Can't get levels, as no names were passed");
            // With no names, the callbacks still fire with an empty list so callers are never left
            // waiting.
            _finish();
            return;
        }

        // Start the loading process
        _loadNextLevel();
    }
    
    public void StopLoading()
    {
        if (m_levelLoadingCoroutine != null)
        {
            if (Gem.HasInstance)
            {
                Gem.instance.StopCoroutine(m_levelLoadingCoroutine);
            }
        }
        
        m_levelLoadingCoroutine = null;
    }
    #endregion // Public Methods


    #region Loading Tight
    /// <summary>
    /// Loads the next level in the queue.
    /// </summary>
    private void _loadNextLevel()
    {
        if (m_toLoadIndex >= m_levelNamesToLoad.Count)
        {
            _finish();
            return;
        }

        // Nothing ever adds to m_levels here, so the cache branch only helps if entries are put
        // there some other way.
        string nextLevelName = m_levelNamesToLoad[m_toLoadIndex++];

        // Is this already in the cache?
        if (m_levels.ContainsKey(nextLevelName))
        {
            Level cachedLevel = m_levels[nextLevelName];
            if (cachedLevel != null)
            {
                m_levelsLoaded.Add(cachedLevel);
            }

            // Cached levels recurse without yielding. A long run of cache hits all completes
            // within one call.
            _loadNextLevel();
        }
        else
        {
            // Loading runs on Gem's coroutine runner, so Gem.instance must exist when GetLevels is
            // called.
            m_levelLoadingCoroutine = Gem.instance.StartCoroutine(_loadLevel(nextLevelName));
        }
    }

    /// <summary>
    /// Loads in a level's text file, setting up its Tiles and other graphical representations that I need
    /// to play. 
    /// </summary>
    /// <returns>The level.</returns>
    /// <param name="name">The name of the level I need to load.</param>
    private IEnumerator _loadLevel(string name)
    {
        // For profiling only
        DateTime start = System.DateTime.Now;
        
        // The prefab path relative to Resources
        string path = "Levels/" + name;

        // Find the level asset
        ResourceRequest request = Resources.LoadAsync(path, typeof(TextAsset));
        yield return request;
        
        TextAsset txt = request.asset as TextAsset;
        if (txt == null)
        {
            Debug.LogError("[LevelLoader] Can't load level '"+name+"' - the level file doesn't exist");
            m_levelLoadingCoroutine = null;
            // A missing file is skipped, not fatal. The result simply has fewer levels than names.
            _loadNextLevel();
            yield break;
        }
        
        string txtStr = txt.text;
        // Empty lines are dropped, so blank lines in the file do not shift the line indices that
        // Level expects.
        List<string> lines = new List<string>(txtStr.Split(new string[]{ "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
        // The text is already copied into lines, so the asset can be unloaded at once.
        Resources.UnloadAsset(txt);
        
        // Create the level
        Level level = new Level();
        level.Name = name;
        if (! level.FromFileStr(lines))
        {
            Debug.LogError("[LevelLoader] Can't load level '" + level + " - couldn't parse from file");
            m_levelLoadingCoroutine = null;
            _loadNextLevel();
            yield break;
        }
        
        // We're done here buddy
        Debug.Log("[LevelLoader] It took " + (System.DateTime.Now - start).Milliseconds + "ms to load and parse the level " +
                  level);
        m_levelsLoaded.Add(level);
        m_levelLoadingCoroutine = null;
        
        // If this was the first level, let's call the callback and not wait for any other
        // levels to load
        if (m_levelsLoaded.Count == 1 && SignalOnFirstLevelLoaded != null)
        {
            SignalOnFirstLevelLoaded.Invoke(m_levelsLoaded);
            SignalOnFirstLevelLoaded = null;
        }
        
        // Load next, I guess, huh?
        _loadNextLevel();
    }

    /// <summary>
    /// Called when we finish loading the queue of levels passed in the method GetLevels.
    /// </summary>
    private void _finish()
    {
        // Firstly, call the special callback, before cleaning up
        if (SignalOnFirstLevelLoaded != null)
        {
            SignalOnFirstLevelLoaded(m_levelsLoaded);
        }

        // Now do the regular callback, and cleanup
        if (SignalOnLevelsLoaded != null)
        {
            SignalOnLevelsLoaded(m_levelsLoaded);
        }
        
        SignalOnLevelsLoaded = null;
        SignalOnFirstLevelLoaded = null;
        m_levelsLoaded = null;
        m_levelNamesToLoad = null;
        m_levelLoadingCoroutine = null;
    }
    #endregion // Loading Tight


    #region Variables
    // Variables
    private Dictionary<string, Level> m_levels;             // The loaded levels
    private List<Level> m_levelsLoaded;                     // List of currently loading/loaded levels for the current query
    private List<string> m_levelNamesToLoad;                // The list of levels to load for the current query
    private Coroutine m_levelLoadingCoroutine;              // Co-routine for loading
    private int m_toLoadIndex;                              // Index to the level we're loading (in m_levelNamesToLoad)
    #endregion // Variables
}
