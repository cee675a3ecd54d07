// The tests share the static performance counter, the debug listeners and the forms.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
