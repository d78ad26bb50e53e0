// Stand-in for the feedback SOAP service: starts FeedbackServiceHost, e.g. `--Port 3001 --Store reports`.
await FeedbackService.FeedbackServiceHost.Create(args).RunAsync();
