/*
 * Queues the puck-hits-post sound whenever a collider tagged puck collides with this post.
 */
using HockeyModules.DataModel;
using UnityEngine;

namespace Game.Physics
{
    public class NetPostSoundTrigger : MonoBehaviour
    {
        void OnCollisionEnter2D(Collision2D collision)
        {
            switch (collision.collider.tag)
            {
                case "puck":
                {
                    SoundEvents.Instance.AddEvent( ESoundEvent.PuckHitsPost);
                    break;
                }
            }
        }
    }
}
