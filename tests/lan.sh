#!/bin/bash
# The project's test LAN, the only place where the programs and the tests send anything.
# Run as root: "up" removes what a former run left and builds the LAN, "down" removes it all.
#   arpsw: bridge br0
#   arpscan (where the programs and tests run): lan0 02:00:00:77:00:01 10.77.0.1/24 on br0,
#     wan0 10.88.0.1/24 to arpgw (wan0 10.88.0.2/24), default route via 10.88.0.2
#   arphost1: lan0 02:00:00:77:00:02 10.77.0.2/24, arphost2: lan0 02:00:00:77:00:03 10.77.0.3/24
set -e
for ns in arpscan arphost1 arphost2 arpgw arpsw; do
    ip netns del $ns 2>/dev/null || true
done
[ "$1" = up ] || exit 0

for ns in arpsw arpscan arpgw arphost1 arphost2; do
    ip netns add $ns
    ip -n $ns link set lo up
done
ip -n arpsw link add br0 type bridge
ip -n arpsw link set br0 up

lan() {
    ip link add lan0 netns $1 address $2 type veth peer name $1 netns arpsw
    ip -n $1 addr add $3/24 dev lan0
    ip -n $1 link set lan0 up
    ip -n arpsw link set $1 master br0 up
}
lan arpscan 02:00:00:77:00:01 10.77.0.1
lan arphost1 02:00:00:77:00:02 10.77.0.2
lan arphost2 02:00:00:77:00:03 10.77.0.3

ip link add wan0 netns arpscan type veth peer name wan0 netns arpgw
ip -n arpscan addr add 10.88.0.1/24 dev wan0
ip -n arpgw addr add 10.88.0.2/24 dev wan0
ip -n arpscan link set wan0 up
ip -n arpgw link set wan0 up
ip -n arpscan route add default via 10.88.0.2
