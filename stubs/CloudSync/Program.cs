// Stand-in for the cloud sync service: starts CloudSyncHost, e.g. `--Port 8090 --User demo --Password demo`.
await CloudSyncService.CloudSyncHost.Create(args).RunAsync();
