/*
 * Interface for objects that receive pointer press, move and release events along with their touch
 * details.
 */
using UnityEngine;

public interface ITouchReciever
{
    void OnMousePressed(Vector3 touchPosition, TouchProps touchData);
    void OnMouseMoved(Vector3 touchPosition, TouchProps touchData);
    void OnMouseReleased(Vector3 touchPosition, TouchProps touchData);
}
