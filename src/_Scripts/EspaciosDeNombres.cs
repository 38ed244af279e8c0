// Espacios de nombres propios del juego que los ficheros solo importan (using) y que ningún fichero
// presente declara: basta con que existan.
namespace BelreVex { }
namespace BelreVex.DataModel { }
namespace BelreVex.DataModel.Binding { }
namespace BelreVex.Network { }
namespace PRINOTRA.Era { }
namespace CarreraExtension { }
namespace Share.Gui { }
namespace PRINOTRAAppStore { }
namespace FastBuilder { }
