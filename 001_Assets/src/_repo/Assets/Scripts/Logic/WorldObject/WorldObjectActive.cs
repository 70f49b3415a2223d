/*
 * Its murder triggers activation, which looks up the object's own cell and calls
 * apply_explosive_damage on cells within range 1 of it. Other explosives found there are doomed
 * through the WorldObjectManager rather than damaged.
 */
using UnityEngine;

/// <summary>
/// Explodes other adjacent WorldObjects around its cell when activated
/// </summary>
public class WorldObjectExplosive : WorldObjectActive
{
    Cell m_zombie_cell;

    public override WorldObjectType WorldObjectType
    {
        get { return WorldObjectType.Explosive; }
    }

    protected override void on_activate()
    {
        // Cached before operate_on_cells runs because apply_explosive_damage compares each visited
        // cell's row and column against it.
        m_zombie_cell = LevelCells.get_cell(Position);

        LevelCells.operate_on_cells(m_zombie_cell, 1, apply_explosive_damage);
    }

    protected override void on_murder(DamageEventData damage_event_data)
    {
        activate();
    }

    void apply_explosive_damage(Cell cell)
    {
        // Skips empty cells and the explosive's own cell.
        if(cell.WorldObject == null || cell.WorldObject == this)
            return;   

        // For a centre at column 3 row 3, a cell at column 3 row 4 shares the column and takes 2.
        // A cell at column 4 row 4 takes 1.
        DamageEventData result = new DamageEventData()
        {
            Culprit = this,
            DamageType = DamageType.Explosive,
            Amount = (cell.Column == m_zombie_cell.Column || cell.Row == m_zombie_cell.Row) ? 2 : 1,
            Direction = cell.Position - Position,
            Normal = Vector2.zero,
            ContactPoint = cell.Position
        };

        if(cell.WorldObject.WorldObjectType == WorldObjectType.Explosive)
        {
            MonoBehaviourSingleton<WorldObjectManager>.Instance.doom_world_object(cell.WorldObject, DamageType.Explosive);
        }
        else
        {
            cell.WorldObject.apply_damage(result);
        }
    }
}
