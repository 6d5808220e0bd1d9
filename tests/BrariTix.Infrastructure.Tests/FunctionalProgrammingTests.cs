/*
 * Tests of the FunctionalProgramming and UniformResourceName rules that the presenters rest on:
 * null, default and a null Map result are None; Tap and IfNone each run on one branch only;
 * TryCatch turns an exception thrown after an await into a failure; Then waits for the step before
 * it; AddFirst prepends; equal URNs find the same dictionary entry; and the command-line joiner
 * quotes what needs quoting.
 */
using BrariTix.Infrastructure.Adapters;
using FunctionalProgramming;
using UniformResourceName;
using Xunit;

namespace BrariTix.Infrastructure.Tests;

public sealed class FunctionalProgrammingTests
{
    [Fact]
    public void Null_default_and_a_null_Map_result_are_None()
    {
        Assert.True(((string?)null).AsOption() == Prelude.None);
        Assert.True(default(Option<int>) == Prelude.None);
        Assert.True(Prelude.Some("text").Map(_ => (string?)null) == Prelude.None);
        Assert.True(Prelude.Some("text").Map(text => text.Length) == Prelude.Some(4));
    }

    [Fact]
    public void Tap_runs_only_on_Some_and_IfNone_only_on_None()
    {
        var calls = new List<string>();

        Prelude.Some(1).Tap(_ => calls.Add("tap some")).IfNone(() => calls.Add("if-none some"));
        Option<int> none = Prelude.None;
        none.Tap(_ => calls.Add("tap none")).IfNone(() => calls.Add("if-none none"));

        Assert.Equal(["tap some", "if-none none"], calls);
    }

    [Fact]
    public async Task TryCatch_turns_an_exception_thrown_after_an_await_into_a_failure()
    {
        Exception? reported = null;

        var result = await Prelude.TryCatch(async () =>
        {
            await Task.Yield();
            throw new InvalidOperationException("late");
        });
        await result.MatchError(exception =>
        {
            reported = exception;
            return Task.CompletedTask;
        });

        Assert.Equal("late", Assert.IsType<InvalidOperationException>(reported).Message);
    }

    [Fact]
    public async Task Then_starts_the_next_step_only_after_the_previous_task_completes()
    {
        var steps = new List<string>();
        var first = new TaskCompletionSource();

        var chain = first.Task.Then(() => steps.Add("second")).Then(() => steps.Add("third"));
        Assert.Empty(steps);

        steps.Add("first");
        first.SetResult();
        await chain;

        Assert.Equal(["first", "second", "third"], steps);
    }

    [Fact]
    public void AddFirst_puts_the_item_in_front_and_leaves_the_old_list_unchanged()
    {
        var one = FList<int>.Empty.AddFirst(1);

        var two = one.AddFirst(2);

        Assert.Equal([2, 1], two);
        Assert.Equal([1], one);
    }

    [Fact]
    public void Urns_with_equal_parts_find_the_same_dictionary_entry()
    {
        var factories = new Dictionary<Urn, string> { [new Urn(new Nid("configurator"), "editor.extension")] = "editor" };

        Assert.Equal("editor", factories[new Urn(new Nid("configurator"), "editor.extension")]);
        Assert.False(factories.ContainsKey(new Urn(new Nid("configurator"), "other.extension")));
    }

    [Fact]
    public void Join_quotes_arguments_with_a_space_or_a_quote_and_gives_empty_for_null()
    {
        var joiner = new JoinCommandLineArguments();

        Assert.Equal("a \"b c\" \"x\\\"y\"", joiner.Join(["a", "b c", "x\"y"]));
        Assert.Equal(string.Empty, joiner.Join(null!));
    }
}
