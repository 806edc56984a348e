// Stand-in for namespaces of the maker's libraries that the game's scripts import and take nothing from.
namespace SolreTec.BaseCore { internal class Empty { } }
namespace SolreTec.Sounds { internal class Empty { } }
namespace SolreTec.Common.Application { internal class Empty { } }
namespace SolreTec.Common.Directories.TransData { internal class Empty { } }
namespace SolreTec.Common.GameComponents.Timer { internal class Empty { } }
namespace SolreTec.Common.Tools.Build { internal class Empty { } }
namespace SolreTec.Common.Tools.Directories.TransData { internal class Empty { } }
namespace SolreTec.SingleGameCommon.ProgressBar { internal class Empty { } }
namespace SolreTec.SingleGameCommon.SoundPlayer { internal class Empty { } }
namespace org.ElvoMex.Core.MonoBehaviourComponents { internal class Empty { } }
namespace org.ElvoMex.Tools.Convert { internal class Empty { } }
namespace org.ElvoMex.Tools.Factories { internal class Empty { } }
