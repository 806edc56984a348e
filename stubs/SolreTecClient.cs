// Stand-in for the maker's game server client (SolreTec.Common.Internal.Client), connected in-process to
// the server stand-in (FootballGameServer).
using System;
using org.ElvoMex.Core;
using org.ElvoMex.Tools.Internal;
using UniRx;
using ZalmeNo.Internal.Proto.CubeGames;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Internal.Server;

namespace SolreTec.Common.Internal.Client
{
    public class GameClient
    {
        private FootballGameServer _server;

        public static GameClient Instance { get; } = new GameClient();

        public bool Connected => _server != null;

        public event Action<PGameEvent> OnGameEvent;

        public void Connect(FootballGameServer server)
        {
            _server = server;
            server.Connect(ev => MainThreadDispatcher.Post(() => Receive(ev)));
        }

        public void Disconnect()
        {
            _server?.Disconnect();
            _server = null;
            Settings.Fsm?.Invoke("OnDisconnect");
        }

        // The server answers on the next run of the main thread's queue, as a reply over the network would come later.
        public IObservable<PClientResponse> Request(PClientRequest request) => Observable.Create<PClientResponse>(o =>
        {
            MainThreadDispatcher.Post(() =>
            {
                if (!Connected)
                {
                    o.OnError(new DisconnectException());
                    return;
                }
                o.OnNext(_server.Handle(request));
                o.OnCompleted();
            });
            return null;
        });

        // Pushes come on the main thread, in order with the responses.
        private void Receive(PGameEvent ev)
        {
            if (ev.Balance != null)
                Settings.Model.Set(CommonUtils.Field((int)ev.Balance.Place, "Balance"), ev.Balance.Value);
            Settings.Invoke("OnGameEvent", ev);
            OnGameEvent?.Invoke(ev);
        }
    }
}
