// UISortModel keeps one sort state per type 0..5; the near-map ones (0, 1) are saved locally.
public enum UISortType
{
    NearMapArmy,
    NearMapResource,
    HeroView,
    ArtificeSelectHero,
    FormationSelect,
    HeroPiece,
    End,
    NearMapArmy_interServer
}
