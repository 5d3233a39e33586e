/*
 * Rotates every registered gun view at most once per game turn: RotateGuns does nothing when
 * CurrentTurn equals the turn recorded at its last rotation, and otherwise rotates all guns added
 * through AddRotateGun.
 */
using System.Collections.Generic;
using MatchGame;
using UnityEngine;

public class GunController : MonoBehaviour
{
    private List<GameElementGunView> _rotateGuns;
    /// <summary>
    /// Starts at 0, so calls made during turn 0 rotate nothing.
    /// </summary>
    private int _lastRotateTurn;

    public GunController()
    {
        this._rotateGuns = new List<GameElementGunView>();
        this._lastRotateTurn = 0;
    }
    public void AddRotateGun(GameElementGunView gunView)
    {
        this._rotateGuns.Add(gunView);
    }

    public void RotateGuns()
    {
        if (GameControllerBase.Instance.CurrentTurn == this._lastRotateTurn)
        {
            return;
        }

        foreach (var gun in this._rotateGuns)
        {
            gun.Rotate();
        }

        this._lastRotateTurn = GameControllerBase.Instance.CurrentTurn;
    }
}
