/*
 * Stores views of six kinds by board position so they can be found again by row and column, listed
 * by kind, or located by instance. Each kind has its own dictionary keyed by the string from
 * ConvertToKey. Every public method picks the dictionary by comparing the type argument T with the
 * six view types. Removal writes null rather than deleting the key, so lookups and listings treat
 * a null entry as absent. ClearController resets the whole store.
 */
using System.Collections.Generic;
using System.Linq;
using MatchGame;
using UnityEngine;

public class RecycleController : MonoBehaviour
{
    private Dictionary<string, GameElementBaseView> m_gameElements = new Dictionary<string, GameElementBaseView>();
    private Dictionary<string, CarpetView> m_carpets = new Dictionary<string, CarpetView>();
    private Dictionary<string, ChainView> m_chains = new Dictionary<string, ChainView>();
    private Dictionary<string, FenceView> m_fences = new Dictionary<string, FenceView>();
    private Dictionary<string, GameElementBoxView> m_boxes = new Dictionary<string, GameElementBoxView>();
    private Dictionary<string, GameElementIceView> m_ices = new Dictionary<string, GameElementIceView>();

    /// <summary>
    /// Matches T exactly rather than the runtime type of view. A view passed with T set to any type
    /// outside the six returns false and is not stored, even if it derives from one of them. A
    /// second add at the same position replaces the earlier view.
    /// </summary>
    public bool TryAddView<T>(int row, int column, T view) where T : MonoBehaviour
    {
        var key = ConvertToKey(row, column);

        if (typeof(GameElementBaseView) == typeof(T))
        {
            m_gameElements[key] = view as GameElementBaseView;
            return true;
        }
        
        if (typeof(GameElementBoxView) == typeof(T))
        {
            m_boxes[key] = view as GameElementBoxView;
            return true;
        }
        
        if (typeof(GameElementIceView) == typeof(T))
        {
            m_ices[key] = view as GameElementIceView;
            return true;
        }

        if (typeof(CarpetView) == typeof(T))
        {
            m_carpets[key] = view as CarpetView;
            return true;
        }
        
        if (typeof(ChainView) == typeof(T))
        {
            m_chains[key] = view as ChainView;
            return true;
        }
        
        if (typeof(FenceView) == typeof(T))
        {
            m_fences[key] = view as FenceView;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns null when T is not one of the six types, when nothing was added at that position, or
    /// when the entry was set to null by a removal.
    /// </summary>
    public T GetView<T>(int row, int column) where T : MonoBehaviour
    {
        var key = ConvertToKey(row, column);
        
        if (typeof(GameElementBaseView) == typeof(T) && m_gameElements.ContainsKey(key))
        {
            return m_gameElements[key] as T;
        }
        
        if (typeof(GameElementBoxView) == typeof(T) && m_boxes.ContainsKey(key))
        {
            return m_boxes[key] as T;
        }
        
        if (typeof(GameElementIceView) == typeof(T) && m_ices.ContainsKey(key))
        {
            return m_ices[key] as T;
        }

        if (typeof(CarpetView) == typeof(T) && m_carpets.ContainsKey(key))
        {
            return m_carpets[key] as T;
        }
        
        if (typeof(ChainView) == typeof(T) && m_chains.ContainsKey(key))
        {
            return m_chains[key] as T;
        }
        
        if (typeof(FenceView) == typeof(T) && m_fences.ContainsKey(key))
        {
            return m_fences[key] as T;
        }
        
        return null;
    }

    #region Remove View

    /// <summary>
    /// Sets the entry to null instead of removing the key, and creates a null entry if the position
    /// was never used. It returns true for any of the six types whether or not a view was there,
    /// and false for every other T.
    /// </summary>
    public bool TryRemoveView<T>(int row, int column)
    {
        var key = ConvertToKey(row, column);
        
        if (typeof(GameElementBaseView) == typeof(T))
        {
            m_gameElements[key] = null;
            return true;
        }
        
        if (typeof(GameElementBoxView) == typeof(T))
        {
            m_boxes[key] = null;
            return true;
        }
        
        if (typeof(GameElementIceView) == typeof(T))
        {
            m_ices[key] = null;
            return true;
        }

        if (typeof(CarpetView) == typeof(T))
        {
            m_carpets[key] = null;
            return true;
        }
        
        if (typeof(ChainView) == typeof(T))
        {
            m_chains[key] = null;
            return true;
        }
        
        if (typeof(FenceView) == typeof(T))
        {
            m_fences[key] = null;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Handles only GameElementBaseView; for any other T it returns false and changes nothing. It
    /// scans every entry and nulls the first key whose value is the given view. A default pair has
    /// a null key, which is how a miss is detected.
    /// </summary>
    public bool TryRemoveView<T>(T view) where T : MonoBehaviour
    {
        if (typeof(GameElementBaseView) == typeof(T))
        {
            var gameElement = view as GameElementBaseView;
            var kvp = m_gameElements.FirstOrDefault(pair => pair.Value == gameElement);

            if (kvp.Key != null)
            {
                m_gameElements[kvp.Key] = null;

                return true;
            }

            return false;
        }

        return false;
    }

    #endregion

    /// <summary>
    /// Builds a new list of non-null entries on each call, in dictionary order, and returns null
    /// when T is not one of the six types. The as cast succeeds because T equals the element type
    /// of the list that was built.
    /// </summary>
    public List<T> GetAllViews<T>() where T : MonoBehaviour
    {
        if (typeof(GameElementBaseView) == typeof(T))
        {
            return m_gameElements.Values.Where(pair => pair != null).ToList() as List<T>;
        }
        
        if (typeof(GameElementBoxView) == typeof(T))
        {
            return m_boxes.Values.Where(pair => pair != null).ToList() as List<T>;
        }
        
        if (typeof(GameElementIceView) == typeof(T))
        {
            return m_ices.Values.Where(pair => pair != null).ToList() as List<T>;
        }

        
        if (typeof(CarpetView) == typeof(T))
        {
            return m_carpets.Values.Where(pair => pair != null).ToList() as List<T>;
        }
        
        if (typeof(ChainView) == typeof(T))
        {
            return m_chains.Values.Where(pair => pair != null).ToList() as List<T>;
        }
        
        if (typeof(FenceView) == typeof(T))
        {
            return m_fences.Values.Where(pair => pair != null).ToList() as List<T>;
        }

        return null;
    }

    /// <summary>
    /// Searches only game elements, boxes, ice and carpets. For chains, fences or any other type
    /// the key stays empty, so the method returns false with both outputs set to int.MinValue. A
    /// view that is not found leaves the key null and gives the same result.
    /// </summary>
    public bool TryGetRowAndColumnByView<T>(T view, out int row, out int column)
    {
        var key = string.Empty;
        
        if (typeof(GameElementBaseView) == typeof(T))
        {
            var elementView = view as GameElementBaseView;
            key = m_gameElements.FirstOrDefault(pair => pair.Value == elementView).Key;
        }
        
        if (typeof(GameElementBoxView) == typeof(T))
        {
            var carpetView = view as GameElementBoxView;
            key = m_boxes.FirstOrDefault(pair => pair.Value == carpetView).Key;
        }
        
        if (typeof(GameElementIceView) == typeof(T))
        {
            var carpetView = view as GameElementIceView;
            key = m_ices.FirstOrDefault(pair => pair.Value == carpetView).Key;
        }

        if (typeof(CarpetView) == typeof(T))
        {
            var carpetView = view as CarpetView;
            key = m_carpets.FirstOrDefault(pair => pair.Value == carpetView).Key;
        }
        
        if (string.IsNullOrEmpty(key))
        {
            row = int.MinValue;
            column = int.MinValue;
            
            return false;
        }
        
        // Reads the numbers between "r" and "_c" and after "_c"; for "r3_c12" it gives row 3, column 12.
        var separatorIndex = key.IndexOf("_c");

        row = int.Parse(key.Substring(1, separatorIndex - 1));
        column = int.Parse(key.Substring(separatorIndex + 2));

        return true;
    }

    /// <summary>
    /// Every view dictionary, ice included, is cleared here.
    /// </summary>
    public void ClearController()
    {
        m_gameElements.Clear();
        m_carpets.Clear();
        m_chains.Clear();
        m_boxes.Clear();
        m_fences.Clear();
        m_ices.Clear();
    }

    /// <summary>
    /// Row and column are written in decimal between fixed markers, so distinct positions never
    /// share a key; TryGetRowAndColumnByView relies on this layout to parse keys back.
    /// </summary>
    private string ConvertToKey(int row, int column)
    {
        return $"r{row.ToString()}_c{column.ToString()}";
    }
}
