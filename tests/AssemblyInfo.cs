// The update programs that the tests start open the X display of xvfb-run; started beside other
// tests that use it, their XOpenDisplay now and then fails. The tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
