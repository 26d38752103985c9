// Namespaces that first-commit files import although nothing they use comes from them: Protocol
// (LoginScene.cs), Monster and Team (Session.cs), Cute (ChatClient.cs), Multiplay (BattleScene.cs),
// SmartLocalization (BattleMonsterInfoWidget.cs, BattlePrepareMenuWidget.cs). They are declared so
// that the imports resolve.
namespace Protocol { }
namespace Monster { }
namespace Team { }
namespace Cute { }
namespace Multiplay { }
namespace SmartLocalization { }
