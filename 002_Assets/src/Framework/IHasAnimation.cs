/*
 * Contract for objects whose animation is switched by id and read back, exposing the GameObject
 * carrying it.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public interface IHasAnimation
{
    void ChangeAnimation(string id);
    string GetCurrentAnimationId();
    GameObject AnimationGameObject { get; }
}
