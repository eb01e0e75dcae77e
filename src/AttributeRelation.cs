/*
 * Decides, for an ordered pair of attack and defense attributes, whether that pair counts as
 * invalid. It does this by looking the pair up in a fixed table held in one private static
 * dictionary. The table maps each attack attribute to the set of defense attributes it is invalid
 * against, and the single public method only reads it. Nothing needs to be set up or called first,
 * because the static field initializer builds the table before the class is first used. The
 * relation is directional: swapping the two arguments can change the answer, so callers must pass
 * the attacker's attribute first and the defender's second.
 */
using System;
using System.Collections.Generic;


/// <summary>
/// Stateless static holder: the lookup table and the query over it make up the whole class. The
/// table is private and only read after construction, so the answer for any given pair stays the
/// same for the life of the process. To change which pairs are invalid, edit the set literals in
/// the table; nothing in this class alters them at runtime.
/// </summary>
public static class AttributeRelation
{
    /// <summary>
    /// Each key is an attack attribute, and its set lists the defense attributes for which
    /// IsInvalid reports true. Ten sets hold all 22 attributes that appear in the table. The rest
    /// leave some out: Fire and Thunder omit themselves plus Rock, Wall and Metal. Ice omits itself
    /// and Metal. Spider and Poison omit Rock, Wall and Metal. Rock, Dark, Panic, Smoke, Fog and
    /// FireRock omit only Metal. DeBuffDamage maps to an empty set. An attack with no key is
    /// treated as never invalid, so a new enum member gets false everywhere until it is added here.
    /// </summary>
    private static readonly Dictionary<AttackAttribute, HashSet<AttackAttribute>> invalidMap = new Dictionary<AttackAttribute, HashSet<AttackAttribute>>
    {
        { 
            AttackAttribute.Normal, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.Rock, 
                AttackAttribute.Wall, AttackAttribute.DeBuffDamage, AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, 
                AttackAttribute.Spider, AttackAttribute.Metal, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, AttackAttribute.Poison,
                AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        },
        { 
            AttackAttribute.Fire, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.DeBuffDamage, AttackAttribute.None, 
                AttackAttribute.Big, AttackAttribute.Small, AttackAttribute.Spider, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, 
                AttackAttribute.Poison, AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        },
        { 
            AttackAttribute.Ice, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Thunder, AttackAttribute.Rock, AttackAttribute.Wall, 
                AttackAttribute.DeBuffDamage, AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small,
                AttackAttribute.Spider, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, AttackAttribute.Poison,
                AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        },
        { 
            AttackAttribute.Thunder, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.DeBuffDamage, AttackAttribute.None, 
                AttackAttribute.Big, AttackAttribute.Small, AttackAttribute.Spider, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, 
                AttackAttribute.Poison, AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        },
        { 
            AttackAttribute.Rock, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.Rock, AttackAttribute.Wall, 
                AttackAttribute.DeBuffDamage, AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, 
                AttackAttribute.Spider, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, AttackAttribute.Poison,
                AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        },
        { 
            AttackAttribute.Wall, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.Rock, 
                AttackAttribute.Wall, AttackAttribute.DeBuffDamage, AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, 
                AttackAttribute.Spider, AttackAttribute.Metal, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, AttackAttribute.Poison,
                AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        },
        { 
            AttackAttribute.DeBuffDamage, 
            new HashSet<AttackAttribute>() 
        },
        { 
            AttackAttribute.None, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.Rock, 
                AttackAttribute.Wall, AttackAttribute.DeBuffDamage, AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, 
                AttackAttribute.Spider, AttackAttribute.Metal, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, AttackAttribute.Poison,
                AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        },
        { 
            AttackAttribute.Big, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.Rock, 
                AttackAttribute.Wall, AttackAttribute.DeBuffDamage, AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, 
                AttackAttribute.Spider, AttackAttribute.Metal, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, AttackAttribute.Poison,
                AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        },
        { 
            AttackAttribute.Small, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.Rock, 
                AttackAttribute.Wall, AttackAttribute.DeBuffDamage, AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, 
                AttackAttribute.Spider, AttackAttribute.Metal, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, AttackAttribute.Poison,
                AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        },
        { 
            AttackAttribute.Spider, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.DeBuffDamage, 
                AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, AttackAttribute.Spider, AttackAttribute.Dark, AttackAttribute.Panic, 
                AttackAttribute.Smoke, AttackAttribute.Poison, AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, 
                AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        },
        { 
            AttackAttribute.Metal, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.Rock, 
                AttackAttribute.Wall, AttackAttribute.DeBuffDamage, AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, 
                AttackAttribute.Spider, AttackAttribute.Metal, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, AttackAttribute.Poison,
                AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        },
        { 
            AttackAttribute.Dark, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.Rock, 
                AttackAttribute.Wall, AttackAttribute.DeBuffDamage, AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, 
                AttackAttribute.Spider, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, AttackAttribute.Poison,
                AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        },
        { 
            AttackAttribute.Panic, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.Rock, 
                AttackAttribute.Wall, AttackAttribute.DeBuffDamage, AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, 
                AttackAttribute.Spider, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, AttackAttribute.Poison,
                AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            }
        },
        { 
            AttackAttribute.Smoke, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.Rock, 
                AttackAttribute.Wall, AttackAttribute.DeBuffDamage, AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, 
                AttackAttribute.Spider, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, AttackAttribute.Poison,
                AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        },
        { 
            AttackAttribute.Poison, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.DeBuffDamage, 
                AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, AttackAttribute.Spider, AttackAttribute.Dark, AttackAttribute.Panic, 
                AttackAttribute.Smoke, AttackAttribute.Poison, AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, 
                AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        },
        { 
            AttackAttribute.Fog, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.Rock, 
                AttackAttribute.Wall, AttackAttribute.DeBuffDamage, AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, 
                AttackAttribute.Spider, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, AttackAttribute.Poison,
                AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            }
        },
        { 
            AttackAttribute.Star, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.Rock, 
                AttackAttribute.Wall, AttackAttribute.DeBuffDamage, AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, 
                AttackAttribute.Spider, AttackAttribute.Metal, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, AttackAttribute.Poison,
                AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            }
        },
        { 
            AttackAttribute.FireRock, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.Rock, 
                AttackAttribute.Wall, AttackAttribute.DeBuffDamage, AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, 
                AttackAttribute.Spider, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, AttackAttribute.Poison,
                AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        },
        { 
            AttackAttribute.Thorn, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.Rock, 
                AttackAttribute.Wall, AttackAttribute.DeBuffDamage, AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, 
                AttackAttribute.Spider, AttackAttribute.Metal, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, AttackAttribute.Poison,
                AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        },
        { 
            AttackAttribute.Beam, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.Rock, 
                AttackAttribute.Wall, AttackAttribute.DeBuffDamage, AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, 
                AttackAttribute.Spider, AttackAttribute.Metal, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, AttackAttribute.Poison,
                AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        },
        { 
            AttackAttribute.BossBullet, 
            new HashSet<AttackAttribute> 
            { 
                AttackAttribute.Normal, AttackAttribute.Fire, AttackAttribute.Ice, AttackAttribute.Thunder, AttackAttribute.Rock, 
                AttackAttribute.Wall, AttackAttribute.DeBuffDamage, AttackAttribute.None, AttackAttribute.Big, AttackAttribute.Small, 
                AttackAttribute.Spider, AttackAttribute.Metal, AttackAttribute.Dark, AttackAttribute.Panic, AttackAttribute.Smoke, AttackAttribute.Poison,
                AttackAttribute.Fog, AttackAttribute.Star, AttackAttribute.FireRock, AttackAttribute.Thorn, AttackAttribute.Beam, AttackAttribute.BossBullet
            } 
        }

    };

    /// <summary>
    /// Returns true only when attack has a key and defense is in that key's set, so the argument
    /// order matters. Examples traced through the table: (Rock, Fire) is true because Rock's set
    /// contains Fire, while (Fire, Rock) is false because Fire's set leaves out Rock. (Normal,
    /// Metal) is true but (Dark, Metal) is false. An attribute matched against itself has no single
    /// answer: (Fire, Fire) is false, while (Rock, Rock) is true. Any call with DeBuffDamage as the
    /// attack returns false, whatever the defense.
    /// </summary>
    public static bool IsInvalid(AttackAttribute attack, AttackAttribute defense)
    {
        // The guard is needed because the Dictionary indexer throws KeyNotFoundException for a
        // missing key. With it, an attack value that has no table row yields false instead of an
        // exception. This covers an enum member never added to the table, or a value cast from an
        // integer outside the enum's named members.
        if (!invalidMap.ContainsKey(attack)) return false;
        // The indexer here always finds a set, because the guard above has already confirmed the
        // key. HashSet.Contains tests membership by enum equality, so the check does not scan the
        // whole set in the usual case. Example: for attack Spider and defense Wall, the key
        // exists, Spider's 19-entry set lacks Wall, and the method returns false. For Spider and
        // Dark it returns true. An empty set, as for DeBuffDamage, makes Contains false for every
        // defense.
        return invalidMap[attack].Contains(defense);
    }
}
