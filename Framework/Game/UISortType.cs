public enum UISortType
{
    None,
    HeroView,
    NearMapResource,
    NearMapArmy,
    NearMapArmy_interServer,
    ArtificeSelectHero,
    FormationSelect,
    HeroPiece,
    End
}
