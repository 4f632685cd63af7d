/*
 * Kills a player that enters the trigger, using the Player3D on the entering object and skipping
 * one that is already dead.
 */
using UnityEngine;

///
/// this script owned by trap
///
///
public class Trap : MonoBehaviour
{
  void OnTriggerEnter(Collider collision)
  {
    if (SceneMgr.IsPlayer(collision.gameObject))
    {
      Player3D player = collision.gameObject.GetComponent<Player3D>();
      if (player != null && !player.IsDead())
      {
        player.Dead();
      }
    }
  }
}
