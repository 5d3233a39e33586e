/*
 * Holds the field's entry and exit portals as two lists paired by index and moves elements through
 * them. Each CheckPortals pass takes pair i and picks the source and target cells by direction.
 * When the source holds an eligible element and the target is empty, it swaps their element views
 * and queues a TeleportObjectTask. Used targets go into the caller's exclude set, so neither the
 * same pass nor later passes sharing that set reuse them. Removing a portal also destroys its
 * partner, found through matching coordinates in the portal models.
 */
using UnityEngine;
using System.Collections.Generic;
using MatchGame;
using System;

namespace MatchGame
{
public class PortalsController : MonoBehaviour
{
    public enum TeleportDirection
    {
        FromInToOut,
        FromOutToIn
    }

    List<PortalView> m_EntryPortals = new List<PortalView>();
    List<PortalView> m_ExitPortals = new List<PortalView>();

    public List<PortalView> EntryPortals
    {
        get { return m_EntryPortals; }
    }

    /// <summary>
    /// Incremented for each entry portal added; RemovePortal and Clear leave it unchanged.
    /// </summary>
    public int PortalsCounter { get; private set; }

    public void AddEntryPortal (PortalView portal)
    {
        PortalsCounter++;
        m_EntryPortals.Add(portal);
        portal.Init();
    }

    public void AddExitPortal (PortalView portal)
    {
        m_ExitPortals.Add(portal);
        portal.Init();
    }

    public void RemovePortal(PortalView portal)
    {
        if (portal.m_PortalModel.m_IsEntry)
        {
            // The partner exit portal is the one whose model stores the same entry coordinates. It
            // must exist, since its gameObject is destroyed right away.
            PortalView pairedExitPortal = m_ExitPortals.Find(exitPortal =>
                exitPortal.m_PortalModel.EntryColumn == portal.m_PortalModel.EntryColumn
                && exitPortal.m_PortalModel.EntryRow == portal.m_PortalModel.EntryRow);
            m_ExitPortals.Remove(pairedExitPortal);
            Destroy(pairedExitPortal.gameObject);
            m_EntryPortals.Remove(portal);
        }
        else if (portal.m_PortalModel.m_IsExit)
        {
            // Mirror case: the partner entry portal is found by matching exit coordinates.
            PortalView pairedEntryPortal = m_EntryPortals.Find(entryPortal =>
                entryPortal.m_PortalModel.ExitColumn == portal.m_PortalModel.ExitColumn
                && entryPortal.m_PortalModel.ExitRow == portal.m_PortalModel.ExitRow);
            m_EntryPortals.Remove(pairedEntryPortal);
            Destroy(pairedEntryPortal.gameObject);
            m_ExitPortals.Remove(portal);
        }

        Destroy(portal.gameObject);
    }

    public PortalView GetPortal(int row, int col)
    {
        // Entry portals are searched first, so a cell holding both kinds returns the entry one;
        // null is returned when neither matches.
        foreach (var portal in m_EntryPortals)
        {
            if (portal.m_PortalModel.EntryColumn == col
                && portal.m_PortalModel.EntryRow == row)
            {
                return portal;
            }
        }

        foreach (var portal in m_ExitPortals)
        {
            if (portal.m_PortalModel.ExitColumn == col
                && portal.m_PortalModel.ExitRow == row)
            {
                return portal;
            }
        }

        return null;
    }

    /// <summary>
    /// The source cell must hold an element, be outside the exclude set and free of blockers. Its
    /// element must also be allowed to enter or leave by teleport for the given direction.
    /// </summary>
    bool CheckInCell( TeleportDirection teleportDirection, CellView inCell, HashSet<CellView> excludeList)
    {
        if (inCell.IsCellEmpty)
            return false;

        if (excludeList.Contains(inCell))
            return false;

        if (GameControllerBase.BlockerController.IsCellUnderBlocker(inCell))
            return false;

        if (teleportDirection == TeleportDirection.FromInToOut)
        {
            if (!inCell.ElementView.ElementModel.CanUseInTeleport())
                return false;
        }
        else if (teleportDirection == TeleportDirection.FromOutToIn)
        {
            if (!inCell.ElementView.ElementModel.CanUseOutTeleport())
                return false;

        }
        return true;
    }

    bool CheckOutCell(TeleportDirection teleportDirection, CellView outCell, HashSet<CellView> excludeList)
    {
        // The target must be empty and not yet used in this pass.
        if (!outCell.IsCellEmpty)
            return false;

        if (excludeList.Contains(outCell))
            return false;

        return true;
    }

    public void CheckPortals (TeleportDirection direction, ref HashSet<CellView> excludeList, ref HashSet<CellView> activatedTeleports)
    {
        var cnt = m_EntryPortals.Count;
        
        // Pairs are matched by index, so lists of unequal length stop the whole pass after
        // logging.
        if (cnt != m_ExitPortals.Count)
        {
            Debug.LogError("PortalsController: m_EntryPortals.Count != m_ExitPortals.Count");
            return;
        }
        
        for (int i = 0; i < cnt; i++)
        {
            CellView inCell = null;

            if (direction == TeleportDirection.FromInToOut)
            {
                inCell = GameControllerBase.GameFieldController.GetCellView(m_EntryPortals[i].m_PortalModel.EntryRow, m_EntryPortals[i].m_PortalModel.EntryColumn);
            }
            else if (direction == TeleportDirection.FromOutToIn)
            {
                inCell = GameControllerBase.GameFieldController.GetCellView(m_ExitPortals[i].m_PortalModel.ExitRow, m_ExitPortals[i].m_PortalModel.ExitColumn);
            }

            if (!CheckInCell(direction, inCell, excludeList))
                continue;

            CellView outCell = null;
            if (direction == TeleportDirection.FromInToOut)
            {
                outCell = GameControllerBase.GameFieldController.GetCellView(m_ExitPortals[i].m_PortalModel.ExitRow, m_ExitPortals[i].m_PortalModel.ExitColumn);
            }
            else if (direction == TeleportDirection.FromOutToIn)
            {
                outCell = GameControllerBase.GameFieldController.GetCellView(m_EntryPortals[i].m_PortalModel.EntryRow, m_EntryPortals[i].m_PortalModel.EntryColumn);
            }

            if (!CheckOutCell(direction, outCell, excludeList))
                continue;


            // swap elements
            var tmp = inCell.ElementView;
            // Swapping moves the element into the empty target and leaves the source with the
            // target's former view. For example, with FromInToOut, an element at an entry in (2,3)
            // ends up at an empty exit in (7,3).
            inCell.ElementView = outCell.ElementView;
            outCell.ElementView = tmp;

            // Teleport
            TeleportObjectTask teleportTask = new TeleportObjectTask(direction, outCell, inCell);

            GameControllerBase.TaskManager.AddTask(teleportTask, false);
            
            // Marking the target stops later pairs in this pass from using it again as a source or
            // a target.
            excludeList.Add(outCell);

            activatedTeleports.Add(outCell);
         }

     }

    public void Clear()
    {
        foreach (var  entryPortal in m_EntryPortals) {
            Destroy(entryPortal.gameObject);
        }
        m_EntryPortals.Clear();

        foreach (var exitPortal in m_ExitPortals) {
            Destroy(exitPortal.gameObject);
        }
        m_ExitPortals.Clear();
    }

}
}
