/// <summary>
/// Enums for transform channels, use-icon modes and zone shapes, plus ISpawns, which pairs a game
/// object, renderer and ItemPickup with a CreateSpawn call.
/// </summary>
public enum TransformType { Position, Rotation, Scale }

public enum UseIconDisplayMode { None, Use, Bed, Lock, Lore, Talk, Door, Teleport }

public enum ZoneShapeType { Box, Sphere, Capsule }

public interface ISpawns
{
    UnityEngine.GameObject physicalGameObject { get; set; }
    UnityEngine.Renderer itemMaterial { get; set; }
    ItemPickup itemType { get; set; }
    void CreateSpawn();
}
